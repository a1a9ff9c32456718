using System.Collections.Generic;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// The installed navigation apps and sending a destination with the truck's data to one of them.
    /// </summary>
    public interface IExternalApps
    {
        IList<NavigationType> GetNavigationList();

        void StartNavigation(NavigationType type, string name, string state, string postal, string city, string street, string house, float latitude, float longitude, IWaypoint[] waypoints);

        void SetTruckParameters(NavigationType type, double? axleWeight, double? length, double? overallWeight, double? height, double? width);

        void SetDangerGoods(NavigationType type, string tunnelRestrictions, string goodsClasses);
    }
}
