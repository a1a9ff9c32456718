/*
 * Recognises vCard text and copies its fields onto an IContact. Parse first unfolds continuation
 * lines. It then splits each line into an upper-case property name without its group prefix, the
 * whole upper-cased parameter part and the unescaped semicolon-separated values. Each contact
 * field takes the first matching property with non-empty content. Parse calls IsVcf as its guard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.XForms.Utils.VcfParser
{
    /// <summary>
    /// Reads a vCard (as scanned from a QR code) into a contact: FN or N, ORG, TITLE, the first
    /// ADR, TEL (CELL as mobile) and EMAIL. Fields the card lacks leave the contact's values.
    /// </summary>
    public sealed class VcfParser
    {
        /// <summary>
        /// A line break followed by a space or tab continues the previous line, and removing both
        /// rejoins the two parts.
        /// </summary>
        private static readonly Regex FoldedLine = new Regex(@"\r?\n[ \t]", RegexOptions.Compiled);

        public bool IsVcf(string text)
        {
            // END:VCARD must appear somewhere after the first character, and only whitespace may
            // precede BEGIN:VCARD.
            return text != null
                && text.TrimStart().StartsWith("BEGIN:VCARD", StringComparison.OrdinalIgnoreCase)
                && text.IndexOf("END:VCARD", StringComparison.OrdinalIgnoreCase) > 0;
        }

        public void Parse(IContact contact, string text)
        {
            if (contact == null || !IsVcf(text))
            {
                return;
            }

            // Lines without a colon are dropped, and the limit of 2 keeps colons inside values.
            // For "item1.TEL;TYPE=CELL:+1 555", Name is "TEL", Parameters is "ITEM1.TEL;TYPE=CELL"
            // and Values is ["+1 555"].
            var fields = FoldedLine.Replace(text, string.Empty)
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split(new[] { ':' }, 2))
                .Where(parts => parts.Length == 2)
                .Select(parts => (Name: parts[0].Split(';')[0].Split('.').Last().ToUpperInvariant(), Parameters: parts[0].ToUpperInvariant(), Values: SplitValues(parts[1])))
                .ToList();

            // Joins a field's non-empty values with spaces, so ORG "Acme;Sales" gives "Acme
            // Sales". It returns null when no matching field has content, which lets each ?? below
            // keep the contact's current value.
            string First(string name, Func<(string Name, string Parameters, List<string> Values), bool> where = null)
            {
                return fields.Where(f => f.Name == name && (where?.Invoke(f) ?? true)).Select(f => string.Join(" ", f.Values.Where(v => v.Length > 0))).FirstOrDefault(v => v.Length > 0);
            }

            // N: family; given; additional names; prefixes; suffixes.
            var n = fields.FirstOrDefault(f => f.Name == "N").Values ?? new List<string>();
            // Orders the components given, additional, family, so N "Doe;John;;;" gives "John
            // Doe"; missing or empty components are skipped.
            var structuredName = string.Join(" ", new[] { 1, 2, 0 }.Where(i => i < n.Count && n[i].Length > 0).Select(i => n[i]));
            contact.Name = First("FN") ?? (structuredName.Length > 0 ? structuredName : contact.Name);
            contact.CompanyName = First("ORG") ?? contact.CompanyName;
            contact.Position = First("TITLE") ?? contact.Position;
            contact.Email = First("EMAIL") ?? contact.Email;
            // Contains checks the whole parameter string, so CELL anywhere before the colon
            // counts. Only the first mobile and the first other TEL are used.
            contact.MobilePhoneNumber = First("TEL", f => f.Parameters.Contains("CELL")) ?? contact.MobilePhoneNumber;
            contact.PhoneNumber = First("TEL", f => !f.Parameters.Contains("CELL")) ?? contact.PhoneNumber;

            // ADR: post office box; extended address; street; city; region; postal code; country.
            var address = fields.FirstOrDefault(f => f.Name == "ADR").Values;
            // When the card has no ADR, FirstOrDefault returns a default tuple whose Values is
            // null, so the address is left alone.
            if (address != null)
            {
                // An absent or empty component keeps the current value. The post office box,
                // extended address and region (indices 0, 1 and 4) are never read.
                string Part(int index, string current) => address.Count > index && address[index].Length > 0 ? address[index] : current;
                contact.Street = Part(2, contact.Street);
                contact.City = Part(3, contact.City);
                contact.ZipCode = Part(5, contact.ZipCode);
                contact.Country = Part(6, contact.Country);
            }
        }

        private static List<string> SplitValues(string value)
        {
            // Splits only on semicolons not preceded by a backslash, then unescapes each part, so
            // "a\;b;c" gives ["a;b", "c"].
            return Regex.Split(value, @"(?<!\\);")
                .Select(v => v.Replace("\\n", "\n").Replace("\\N", "\n").Replace("\\,", ",").Replace("\\;", ";").Replace("\\\\", "\\").Trim())
                .ToList();
        }
    }
}
