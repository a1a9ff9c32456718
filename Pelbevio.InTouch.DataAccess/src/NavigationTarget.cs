/*
 * Holds a navigation destination as address fields plus decimal coordinates, and turns it into URI
 * strings for map and navigation apps. The static FromStation factory fills a private Builder from
 * a station, and the Build* methods read the result through INavigationTarget. Coordinate URIs put
 * the two numbers behind a scheme prefix. Address URIs join the address parts, split a trailing
 * house number off the street, and cut a house-number range down to its first number.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess
{
    public sealed class NavigationTarget : INavigationTarget
    {
        /// <summary>
        /// Matches a house-number range such as "12-14", "12a - 14", "12 u. 14" or "12 and 14",
        /// ignoring case; group 1 is the first number with an optional letter.
        /// </summary>
        private static readonly Regex houseNumberRangeRegex = new Regex(@"(\d+\w?)((\s*\-\s*)|(\s*u\.?\s*)|(\s*and\s*))(\d+\w?)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Backing field for CountryIsoAlpha2; CountryEnglishName is derived from it in the setter.
        /// </summary>
        private string countryIsoAlpha2;

        /// <summary>
        /// Returns null for a null station. HouseNumber is set to -1, which makes BuildAddressUri
        /// look for the number at the end of Street, and missing coordinates become -1.
        /// </summary>
        public static INavigationTarget FromStation(IStation station)
        {
            if (station == null)
            {
                return null;
            }

            return new Builder()
                .SetCity(station.City)
                .SetCountry(station.Country)
                .SetHouseNumber(-1)
                .SetLatitude(station.Latitude ?? -1)
                .SetLongitude(station.Longitude ?? -1)
                .SetName(station.ContactCompany + " " + station.City + " " + station.Street)
                .SetPostalCode(station.Zip)
                .SetState(string.Empty)
                .SetStreet(station.Street)
                .Build();
        }

        /// <summary>
        /// For latitude 48.1 and longitude 11.5 this returns "geo:0,0?q=48.1,11.5".
        /// </summary>
        public static string BuildGeoCoordinateUri(INavigationTarget destination)
        {
            return BuildCoordinateUri("geo:0,0?q=", ",", destination);
        }

        public static string BuildGoogleGeoNavigationCoordinateUri(INavigationTarget destination)
        {
            return BuildCoordinateUri("google.navigation:q=", ",", destination);
        }

        public static string BuildSygicCoordinateUri(INavigationTarget destination)
        {
            return BuildCoordinateUri("com.sygic.aura://?coordinate|", "|", destination, false);
        }

        public static string BuildGeoAddressUri(INavigationTarget destination)
        {
            return BuildAddressUri("geo:0,0?q=", destination);
        }

        public static string BuildGoogleNavigationAddressUri(INavigationTarget destination)
        {
            return BuildAddressUri("google.navigation:q=", destination);
        }

        public static string BuildGoogleAddressUri(INavigationTarget destination)
        {
            return BuildAddressUri("https://www.google.com/maps/dir/?api=1&destination=", destination);
        }

        /// <summary>
        /// Builds five pipe-separated slots: country code, city, postal code, street and house
        /// number. A blank field leaves its slot empty so the later slots keep their positions. A
        /// HouseNumber of zero or below, including the int.MinValue default, counts as absent.
        /// </summary>
        public static string BuildSygicAddressUri(INavigationTarget destination)
        {
            var sygicAddressString = (string.IsNullOrWhiteSpace(destination.CountryIsoAlpha2) ? string.Empty : destination.CountryIsoAlpha2) + "|" + (string.IsNullOrWhiteSpace(destination.City) ? string.Empty : destination.City) +
                "|" + (string.IsNullOrWhiteSpace(destination.PostalCode) ? string.Empty : destination.PostalCode) +
                "|" + (string.IsNullOrWhiteSpace(destination.Street) ? string.Empty : destination.Street) + "|" + (destination.HouseNumber <= 0 ? string.Empty : destination.HouseNumber.ToString());
            return "com.sygic.aura://?address|" + sygicAddressString;
        }

        public string Name { get; set; }

        public string CountryIsoAlpha2
        {
            get
            {
                return this.countryIsoAlpha2;
            }

            set
            {
                // The region lookup runs only when the code actually changes. Setting null while
                // the field is already null leaves CountryEnglishName unset.
                if (this.countryIsoAlpha2 != value)
                {
                    this.countryIsoAlpha2 = value;
                    try
                    {
                        // RegionInfo throws for names it does not recognise, and for null. The
                        // catch then falls back to the raw code, while a known code such as "DE"
                        // yields "Germany".
                        var region = new RegionInfo(this.countryIsoAlpha2);
                        this.CountryEnglishName = region.EnglishName;
                    }
                    catch (Exception)
                    {
                        this.CountryEnglishName = this.countryIsoAlpha2;
                    }
                }
            }
        }

        public string CountryEnglishName { get; private set; }

        public string State { get; set; }

        public string City { get; set; }

        public string PostalCode { get; set; }

        public string Street { get; set; }

        /// <summary>
        /// Starts at int.MinValue so that a target whose number was never set reads as having no
        /// house number; the URI builders treat any value of zero or below that way.
        /// </summary>
        public int HouseNumber { get; set; } = int.MinValue;

        public decimal Latitude { get; set; }

        public decimal Longitude { get; set; }

        public override string ToString()
        {
            return "GetType[Name: " + this.Name + ", CountryIsoAlpha2: " + this.CountryIsoAlpha2 + ", State: " + this.State + ", City: " + this.City + ", PostalCode: " + this.PostalCode + ", " +
                $"{nameof(this.Street)}: {this.Street}, {nameof(this.HouseNumber)}: {this.HouseNumber}, " + $"{nameof(this.Latitude)}: {this.Latitude}, {nameof(this.Longitude)}: {this.Longitude}]";
        }

        /// <summary>
        /// Invariant culture keeps '.' as the decimal mark; under a culture like de-DE the comma
        /// decimal would collide with the "," separator.
        /// </summary>
        private static string BuildCoordinateUri(string dataPrefix, string separator, INavigationTarget destination, bool latFirst = true)
        {
            if (latFirst)
            {
                return dataPrefix + Convert.ToString(destination.Latitude, CultureInfo.InvariantCulture) + separator + Convert.ToString(destination.Longitude, CultureInfo.InvariantCulture);
            }
            else
            {
                return dataPrefix + Convert.ToString(destination.Longitude, CultureInfo.InvariantCulture) + separator + Convert.ToString(destination.Latitude, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The five slots are country, postal code, city, street and house number. Null slots
        /// become empty strings in string.Join, so separators remain, for example ", , Berlin, , ".
        /// The final Trim removes only whitespace, not commas, before the whole string is
        /// percent-encoded.
        /// </summary>
        private static string BuildAddressUri(string dataPrefix, INavigationTarget destination)
        {
            var addressComponents = new string[] { null, null, null, null, null };
            // The ISO code is preferred; the English name is used only when the code is blank.
            if (!string.IsNullOrWhiteSpace(destination.CountryIsoAlpha2))
            {
                addressComponents[0] = destination.CountryIsoAlpha2.Trim();
            }
            else if (!string.IsNullOrWhiteSpace(destination.CountryEnglishName))
            {
                addressComponents[0] = destination.CountryEnglishName.Trim();
            }

            if (!string.IsNullOrWhiteSpace(destination.PostalCode))
            {
                addressComponents[1] = destination.PostalCode.Trim();
            }

            if (!string.IsNullOrWhiteSpace(destination.City))
            {
                addressComponents[2] = destination.City.Trim();
            }

            if (!string.IsNullOrWhiteSpace(destination.Street))
            {
                // A positive HouseNumber is taken as given and Street is used unchanged.
                if (destination.HouseNumber > 0)
                {
                    addressComponents[3] = destination.Street.Trim() ?? string.Empty;
                    addressComponents[4] = string.Format("{0}", destination.HouseNumber);
                }
                else
                {
                    // Split() with no arguments splits on whitespace. For "Main Street 5" this
                    // gives ["Main", "Street", "5"], so the street slot becomes "Main Street" and
                    // the number slot "5".
                    string[] streetSplitted = destination.Street.Split();

                    // A trailing space yields an empty last token, which passes the All check
                    // vacuously. The street is then rebuilt without it and the number slot becomes
                    // empty.
                    if (streetSplitted.Length > 1 && streetSplitted[streetSplitted.Length - 1].All(char.IsDigit))
                    {
                        var streetName = new StringBuilder();
                        for (int i = 0; i < streetSplitted.Length - 1; ++i)
                        {
                            streetName.Append(streetSplitted[i] + " ");
                        }

                        addressComponents[3] = streetName.ToString().Trim();
                        addressComponents[4] = NormalizeStreet(streetSplitted[streetSplitted.Length - 1]);
                    }
                    else
                    {
                        // Without a separate trailing number, a range inside the street is
                        // reduced, e.g. "Main Street 12-14" becomes "Main Street 12".
                        addressComponents[3] = NormalizeStreet(destination.Street);
                    }
                }
            }

            return dataPrefix + Uri.EscapeDataString(string.Join(", ", addressComponents).Trim());
        }

        /// <summary>
        /// Blank input gives an empty string. On a range match, the text before the match is kept
        /// and followed by the first number of the range; anything after the match is dropped.
        /// </summary>
        private static string NormalizeStreet(string street)
        {
            if (string.IsNullOrWhiteSpace(street))
            {
                return string.Empty;
            }

            Match houseNumberRangeMatch = houseNumberRangeRegex.Match(street);

            if (houseNumberRangeMatch.Success)
            {
                var streetComponents = new System.Collections.Generic.List<string>()
                {
                    street.Remove(houseNumberRangeMatch.Index).Trim(),
                    houseNumberRangeMatch.Groups[1].Value,
                };

                // Blank parts are filtered out, so a street that starts with the range, such as
                // "12-14", returns just "12" without a leading space.
                return string.Join(" ", streetComponents.Where(a => !string.IsNullOrWhiteSpace(a))).Trim();
            }

            return street.Trim();
        }

        /// <summary>
        /// Collects values on a scratch NavigationTarget; each setter returns the builder so calls
        /// can be chained.
        /// </summary>
        private class Builder
        {
            private readonly NavigationTarget navigationTarget = new NavigationTarget();

            public Builder SetName(string name)
            {
                this.navigationTarget.Name = name;
                return this;
            }

            public Builder SetCountry(string isoAlpha2)
            {
                this.navigationTarget.CountryIsoAlpha2 = isoAlpha2;
                return this;
            }

            public Builder SetState(string state)
            {
                this.navigationTarget.State = state;
                return this;
            }

            public Builder SetCity(string city)
            {
                this.navigationTarget.City = city;
                return this;
            }

            public Builder SetPostalCode(string postalCode)
            {
                this.navigationTarget.PostalCode = postalCode;
                return this;
            }

            public Builder SetStreet(string street)
            {
                this.navigationTarget.Street = street;
                return this;
            }

            public Builder SetHouseNumber(int houseNumber)
            {
                this.navigationTarget.HouseNumber = houseNumber;
                return this;
            }

            public Builder SetLatitude(decimal latitude)
            {
                this.navigationTarget.Latitude = latitude;
                return this;
            }

            public Builder SetLongitude(decimal longitude)
            {
                this.navigationTarget.Longitude = longitude;
                return this;
            }

            /// <summary>
            /// Copies the collected values into a new instance rather than returning the scratch
            /// one. Assigning CountryIsoAlpha2 there runs the region lookup again for the new
            /// object.
            /// </summary>
            public INavigationTarget Build()
            {
                return new NavigationTarget()
                {
                    Name = this.navigationTarget.Name,
                    CountryIsoAlpha2 = this.navigationTarget.CountryIsoAlpha2,
                    City = this.navigationTarget.City,
                    PostalCode = this.navigationTarget.PostalCode,
                    Street = this.navigationTarget.Street,
                    HouseNumber = this.navigationTarget.HouseNumber,
                    Latitude = this.navigationTarget.Latitude,
                    Longitude = this.navigationTarget.Longitude,
                };
            }
        }
    }
}
