/*
 * Splits an SVG path data string into commands, each a single command letter with its numeric
 * arguments. Parse cuts the string before every command letter and hands each piece to ParseToken.
 * ParseToken takes the first character as the command and splits the rest into floats. Parse is
 * lazy, so parsing errors surface while the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
    public sealed class SvgCommand
    {
        /// <summary>
        /// Uses a zero-width lookahead, so each letter stays at the start of its token. The letter
        /// e is not in the set, so exponents such as 1e-3 are not split.
        /// </summary>
        private static readonly Regex svgPathSeparatorsRegex = new Regex(@"(?=[MZLHVCSQTAmzlhvcsqta])", RegexOptions.Compiled);
        /// <summary>
        /// Also splits before a minus sign that is not an exponent sign, so "10-5" yields 10 and -5,
        /// and before a decimal point that cannot belong to the current number, so "0.5.5" yields 0.5 and .5.
        /// </summary>
        private static readonly Regex svgArgSeparatorsRegex = new Regex(@"[\s,]|(?<![eE])(?=-)|(?<=(?:\.|[eE][+-]?)\d*)(?=\.)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private SvgCommand(char command, params float[] arguments)
        {
            Command = command;
            Arguments = arguments;
        }

        public char Command { get; }

        public IList<float> Arguments { get; }

        public static IEnumerable<SvgCommand> Parse(string path)
        {
            var svgTokens = svgPathSeparatorsRegex.Split(path).Where(t => !string.IsNullOrEmpty(t));

            foreach (var token in svgTokens)
            {
                var cmd = ParseToken(token);
                yield return cmd;
            }
        }

        public static SvgCommand ParseToken(string token)
        {
            // The first character is the command. An empty token would throw here, but Parse
            // filters empty splits out first.
            var command = token.Take(1).Single();
            var argsString = token.Substring(1);
            // Numbers are parsed with the invariant culture, so the dot is the decimal separator
            // whatever the device culture, and a malformed number throws FormatException. For
            // example, "M10-5" yields M with 10 and -5, and "Z" yields Z with no arguments.
            var args = svgArgSeparatorsRegex.Split(argsString)
                .Where(t => !string.IsNullOrEmpty(t))
                .Select(arg => float.Parse(arg, CultureInfo.InvariantCulture))
                .ToArray();

            return new SvgCommand(command, args);
        }
    }
}
