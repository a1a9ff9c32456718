/*
 * Registers storage with Autofac: one shared Database serves as IDatabase, IStartableTask and
 * itself, and one shared FileStorage serves as IFileStorage.
 */
using Autofac;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.DataStorage
{
	public sealed class InTouchDataStorageModule : Module
	{
		#region Protected

		protected override void Load(ContainerBuilder builder)
		{
			builder.RegisterType<Database>().As<IDatabase>().As<IStartableTask>().AsSelf().SingleInstance();
			builder.RegisterType<FileStorage>().As<IFileStorage>().SingleInstance();
		}

		#endregion Protected
	}
}
