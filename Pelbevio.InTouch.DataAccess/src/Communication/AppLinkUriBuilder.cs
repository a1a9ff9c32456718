/*
 * Builds the app's deep links in an internal custom-scheme form or an external web form, and reads
 * their query parameters back. Each link is a target word with an optional query; MakeInternal
 * maps the external form onto the internal one, after which the Try methods parse tour, stop and
 * status.
 */
using System;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    /// <summary>
    /// Deep links into the app. The internal form is "intouch://{target}?tour=..&amp;stop=..&amp;status=..",
    /// the external one "https://www.fleet-portal.example/app/{target}?..." (both are the intent
    /// filters of the main activity); the host of an internal link names an InAppNavigationType.
    /// </summary>
    public static class AppLinkUriBuilder
    {
        public const string InternalScheme = "intouch";

        private const string ExternalPrefix = "https://www.fleet-portal.example/app/";

        private const string TourParameter = "tour";

        private const string StopParameter = "stop";

        private const string StatusParameter = "status";

        public static Uri BuildMessagesLink(bool isInternal) => Build("messages", isInternal);

        public static Uri BuildSettingsLink(bool isInternal) => Build("settings", isInternal);

        public static Uri BuildToursListLink(bool isInternal) => Build("tours", isInternal);

        public static Uri BuildTourStopsLink(int tourId, TourStatus status, bool isInternal) =>
            Build("tour", isInternal, $"{TourParameter}={tourId}&{StatusParameter}={status}");

        /// <summary>
        /// A null link has no scheme and counts as not internal; the scheme is compared without
        /// regard to case.
        /// </summary>
        public static bool IsInternal(Uri uri) => string.Equals(uri?.Scheme, InternalScheme, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Turns an external link into the internal form; an internal link is returned as it is.
        /// </summary>
        public static Uri MakeInternal(Uri uri)
        {
            // Null, an internal link and any link outside the external prefix all come back
            // unchanged.
            if (uri == null || IsInternal(uri) || !uri.AbsoluteUri.StartsWith(ExternalPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return uri;
            }

            return new Uri($"{InternalScheme}://{uri.AbsoluteUri.Substring(ExternalPrefix.Length)}");
        }

        public static bool TryGetTourIdentifier(Uri uri, out long tourIdentifier) => long.TryParse(GetParameter(uri, TourParameter), out tourIdentifier);

        public static bool TryGetTourStopIdentifiers(Uri uri, out long tourIdentifier, out long stopIdentifier)
        {
            // Assigned up front because the && skips the stop parse when the tour id fails; the
            // result is then false with stop 0.
            stopIdentifier = 0;
            return TryGetTourIdentifier(uri, out tourIdentifier) && long.TryParse(GetParameter(uri, StopParameter), out stopIdentifier);
        }

        /// <summary>
        /// Names match ignoring case; Enum.TryParse also accepts numeric text, even a number that
        /// names no defined member.
        /// </summary>
        public static bool TryGetTourStatus(Uri uri, out TourStatus status) => Enum.TryParse(GetParameter(uri, StatusParameter), true, out status);

        public static bool TryGetStationStatus(Uri uri, out StationStatus status) => Enum.TryParse(GetParameter(uri, StatusParameter), true, out status);

        private static Uri Build(string target, bool isInternal, string query = null)
        {
            var link = (isInternal ? $"{InternalScheme}://" : ExternalPrefix) + target;
            return new Uri(query == null ? link : $"{link}?{query}");
        }

        private static string GetParameter(Uri uri, string name)
        {
            // Each pair is split at its first '=' only, so a value may contain '='. Pairs without
            // '=' are skipped, names are compared unescaped and case-insensitively, and the first
            // match wins. A missing parameter gives null, which makes each Try method return
            // false.
            var query = uri?.Query?.TrimStart('?') ?? string.Empty;
            return query.Split('&')
                .Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2 && string.Equals(Uri.UnescapeDataString(p[0]), name, StringComparison.OrdinalIgnoreCase))
                .Select(p => Uri.UnescapeDataString(p[1]))
                .FirstOrDefault();
        }
    }
}
