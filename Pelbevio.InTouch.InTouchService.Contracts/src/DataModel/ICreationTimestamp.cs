/*
 * Nullable creation time that driving periods, files, GPS data, InTouch files and login records
 * inherit.
 */
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	public interface ICreationTimestamp
	{
		DateTime? CreationTimestamp { get; set; }
	}
}
