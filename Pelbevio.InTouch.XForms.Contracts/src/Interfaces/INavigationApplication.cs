/*
 * An external navigation app. It exposes its display name, whether it is available and can route,
 * and a call to open it on a target, with optional waypoints that are null by default and Driving
 * as the default mode.
 */
using System.Collections.Generic;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface INavigationApplication
    {
        string DisplayName { get; }
        bool IsAvailable { get; }
        bool CanRoute { get; }
        void OpenNavigationApplication(INavigationTarget navigationTarget, IEnumerable<IWaypoint> waypoints = null, NavigationMode navigationMode = NavigationMode.Driving);
    }
}
