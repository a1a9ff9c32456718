using Autofac;

namespace Pelbevio.Mobile.Common
{
    /// <summary>
    /// The container's part for Mobile.Common. Its utilities are static and the app resolves no
    /// service of this assembly yet, so nothing is registered; the platform services (device,
    /// folders, GPS, alarms) come from the platform's module.
    /// </summary>
    public class MobileCommonModule : Module
    {
    }
}
