/*
 * Turns a station into a navigation target through NavigationTarget.FromStation. It gives the base
 * converter a key built from the station's Id, TaNr and CarloStationId.
 */
using System;
using System.Globalization;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Utils.Converters;

namespace Pelbevio.InTouch.XForms.Views.Converters
{
    internal sealed class StationToNavigationTargetConverter : GenericCacheValueConverter<IStation, INavigationTarget>
    {
        protected override object GetConvertKey(IStation value, Type targetType, object parameter, CultureInfo culture)
        {
            // Uses the same key format as StationToAddressConverter, so both converters identify a
            // station the same way. The station is dereferenced without a null check.
            return $"{value.Id}-{value.TaNr}-{value.CarloStationId}";
        }

        protected override INavigationTarget Convert(IStation value, Type targetType, object parameter, CultureInfo culture)
        {
            return NavigationTarget.FromStation(value);
        }

        protected override IStation ConvertBack(INavigationTarget value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
