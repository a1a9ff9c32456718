// Stand-in for DevExpress.Data's CriteriaOperator (DevExpress.Data.Filtering): parses the criteria
// language of checklist conditions ("[MATCHCODE] = 'Yes' And Not IsNullOrEmpty([REMARKS])") into an
// NCalc expression, which ExpressionEvaluator evaluates.
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering
{
    public class CriteriaOperator
    {
        private CriteriaOperator(string expression)
        {
            this.Expression = expression;
        }

        /// <summary>The criteria in NCalc's syntax.</summary>
        internal string Expression { get; }

        public static CriteriaOperator Parse(string criteria)
        {
            // Outside string literals and [names]: "Is [Not] Null" becomes a comparison with null
            // and the infix "[A] In (x, y)" NCalc's in([A], x, y); inside, '' becomes \'.
            var sb = new StringBuilder();
            var plain = new StringBuilder();
            for (var i = 0; i < criteria.Length; i++)
            {
                var c = criteria[i];
                if (c == '\'' || c == '[')
                {
                    sb.Append(Translate(plain.ToString()));
                    plain.Clear();
                    var end = c == '[' ? criteria.IndexOf(']', i) : FindStringEnd(criteria, i);
                    if (end < 0)
                    {
                        throw new CriteriaParserException("Unterminated " + (c == '[' ? "name" : "string") + " in " + criteria);
                    }

                    var token = criteria.Substring(i, end - i + 1);
                    sb.Append(c == '[' ? token : "'" + token.Substring(1, token.Length - 2).Replace("''", "\\'") + "'");
                    i = end;
                }
                else
                {
                    plain.Append(c);
                }
            }

            sb.Append(Translate(plain.ToString()));
            var expression = Regex.Replace(sb.ToString(), @"(\[[^\]]*\])\s+in\s*\(", "in($1, ", RegexOptions.IgnoreCase);
            return new CriteriaOperator(expression);
        }

        private static int FindStringEnd(string criteria, int start)
        {
            for (var i = start + 1; i < criteria.Length; i++)
            {
                if (criteria[i] == '\'')
                {
                    if (i + 1 < criteria.Length && criteria[i + 1] == '\'')
                    {
                        i++;
                        continue;
                    }

                    return i;
                }
            }

            return -1;
        }

        private static string Translate(string plain)
        {
            plain = Regex.Replace(plain, @"\bis\s+not\s+null\b", "<> null", RegexOptions.IgnoreCase);
            return Regex.Replace(plain, @"\bis\s+null\b", "= null", RegexOptions.IgnoreCase);
        }
    }
}
