/*
 * Copies the configuration's application autostart flag into a stored app preference each time the
 * data repository reports refreshed data. BootCompletedReceiver reads the same key at boot.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataAccess.Processes;
using Pelbevio.Mobile.Common;
using System;

namespace Pelbevio.InTouch.XForms.Droid
{
	internal sealed class AutoStartSettingHandler : DataRefreshTask
	{
		public AutoStartSettingHandler(IDataRepository dataRepository) : base(dataRepository)
		{
		}

		protected override void DataRepositoryDataRefreshed(object? sender, EventArgs ev)
		{
			// When no configuration is loaded, false is stored, which turns autostart off.
			AppPreferences.Save("19FDB406-66C4A04A-C990-4174-9666-0534F386D75B", this.Configuration?.ApplicationAutostart ?? false);
		}
	}
}
