/*
 * Formats a station as one address line in the order country, zip, city, street. It also gives the
 * base converter a key built from three station identifiers.
 */
using System;
using System.Globalization;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Utils.Converters;

namespace Pelbevio.InTouch.XForms.Views.Converters
{
    internal sealed class StationToAddressConverter : GenericCacheValueConverter<IStation, string>
    {
        protected override object GetConvertKey(IStation value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stations that share Id, TaNr and CarloStationId get the same key even if their
            // address fields differ.
            return $"{value.Id}-{value.TaNr}-{value.CarloStationId}";
        }

        protected override string Convert(IStation value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: Country "X", Zip "1", City "Y", Street "Z" gives "X, 1 Y, Z". A null part
            // becomes empty text in the concatenation.
            return value.Country + ", " + value.Zip + " " + value.City + ", " + value.Street;
        }

        protected override IStation ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
