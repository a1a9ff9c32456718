/*
 * Single member Android (0); inside this namespace the name hides System.OperatingSystem.
 */
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	public enum OperatingSystem
	{
		Android
	}
}
