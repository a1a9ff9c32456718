/*
 * Turns a station's signature line templates into display strings. In each line, the driver name
 * and timestamp placeholders are replaced first, ignoring case. Then, if the storage supplies a
 * checklist, each parenthesized matchcode is replaced by that checklist item's stored value.
 * Resolve drives the per-line loop, ResolveDetail finds the parenthesized tokens, and
 * GetChecklistItemValue looks up each one.
 */
namespace Pelbevio.InTouch.XForms.ViewModels.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

    /// <summary>
    /// Provides functionality for SignatureData resolving
    /// </summary>
    public static class SignatureDetailsResolver
    {
        /// <summary>
        /// Resolves signature detail texts for station
        /// </summary>
        /// <param name="station">Active station</param>
        /// <param name="checklistStorage">Checklist storage</param>
        /// <returns>List of detail strings</returns>
        public static IList<string> Resolve(IStation station, IChecklistStorage checklistStorage = null)
        {
            var checklist = checklistStorage?.Checklist;

            var result = new List<string>();
            // If the station, its signature data or its lines are null, an empty list is returned
            // instead of null.
            if (station?.SignatureData?.Lines != null)
            {
                var drivernameRegex = new Regex(@"\[DRIVERNAME\]", RegexOptions.IgnoreCase);
                var timestampRegex = new Regex(@"\[TIMESTAMP\]", RegexOptions.IgnoreCase);

                var vehicleSession = station?.Tour?.Vehicle?.VehicleSessions?.FirstOrDefault();
                // Without a vehicle session or driver, both names concatenate as empty strings, so
                // the placeholder becomes a single space.
                var detailData = vehicleSession?.Driver?.FirstName + " " + vehicleSession?.Driver?.LastName;
                // The timestamp is taken once, before the loop, so every line gets the same value.
                var timestampData = DateTime.Now.ToString(CultureInfo.CurrentCulture);

                foreach (var detailText in station.SignatureData.Lines)
                {
                    var text = detailText.Value;

                    text = drivernameRegex.Replace(text, detailData);
                    text = timestampRegex.Replace(text, timestampData);

                    if (checklist != null)
                    {
                        text = ResolveDetail(text, checklist, checklistStorage);
                    }

                    result.Add(text);
                }
            }

            return result;
        }

        private static string ResolveDetail(string text, IChecklist checklist, IChecklistStorage checklistStorage)
        {
            // The lazy quantifier matches the shortest span, so "(A) and (B)" gives two matches,
            // "(A)" and "(B)", rather than one spanning both. Singleline lets a token cross line
            // breaks.
            var regex = new Regex(@"\(.+?\)", RegexOptions.Singleline);
            foreach (Match match in regex.Matches(text))
            {
                // An unknown matchcode yields an empty string, so the whole parenthesized token
                // disappears from the text.
                var value = GetChecklistItemValue(match.Value.Trim('(', ')'), checklist, checklistStorage);
                // String.Replace substitutes every occurrence of the token, so a repeated "(A)" is
                // resolved in one pass.
                text = text.Replace(match.Value, value);
            }

            return text;
        }

        private static string GetChecklistItemValue(string checklistItemMatchcode, IChecklist checklist, IChecklistStorage checklistStorage)
        {
            var checklistItem = checklist.Items.FirstOrDefault(i => i != null && i.Matchcode == checklistItemMatchcode);
            return checklistItem != null ? checklistStorage.GetItemValue(checklistItem) : string.Empty;
        }
    }
}
