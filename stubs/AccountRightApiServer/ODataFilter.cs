// Stand-in for the AccountRight API server: reads the $filter option, clauses joined by " and ",
// each "Field op literal" with op eq, ge or lt, and the field possibly a path such as
// Salesperson/UID. A filter it can't read throws FormatException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AccountRightApiServer
{
    internal static class ODataFilter
    {
        public static Func<JObject, bool> Parse(string filter)
        {
            List<Func<JObject, bool>> clauses = new List<Func<JObject, bool>>();
            int pos = 0;
            while (!string.IsNullOrEmpty(filter))
            {
                string field = Word(filter, ref pos);
                string op = Word(filter, ref pos);
                object literal = Literal(filter, ref pos);
                clauses.Add(Clause(field, op, literal));
                if (pos >= filter.Length) break;
                // OData also joins clauses with or; here any word but and after a clause throws
                // FormatException, which ApiServer answers with 400.
                if (Word(filter, ref pos) != "and") throw new FormatException("Expected 'and' at " + pos + " in " + filter);
            }
            return record => clauses.All(clause => clause(record));
        }

        private static Func<JObject, bool> Clause(string field, string op, object literal)
        {
            Func<int, bool> test;
            // OData also defines ne, gt and le, which this reader rejects as unknown operators.
            switch (op)
            {
                case "eq": test = c => c == 0; break;
                case "ge": test = c => c >= 0; break;
                case "lt": test = c => c < 0; break;
                default: throw new FormatException("Unknown operator '" + op + "'");
            }
            string[] path = field.Split('/');
            return record =>
            {
                JToken value = record;
                foreach (string name in path) value = value is JObject ? value[name] : null;
                int? comparison = Compare(value, literal);
                return comparison.HasValue && test(comparison.Value);
            };
        }

        private static int? Compare(JToken value, object literal)
        {
            if (value == null) return null;
            Guid guid;
            if (literal is Guid) return Guid.TryParse(value.ToString(), out guid) ? guid.CompareTo(literal) : (int?)null;
            if (literal is DateTime) return value.Type == JTokenType.Date ? ((DateTime)value).CompareTo(literal) : (int?)null;
            if (literal is bool) return value.Type == JTokenType.Boolean ? ((bool)value).CompareTo(literal) : (int?)null;
            if (literal is decimal)
                return value.Type == JTokenType.Integer || value.Type == JTokenType.Float ? ((decimal)value).CompareTo(literal) : (int?)null;
            return value.Type == JTokenType.String ? string.CompareOrdinal((string)value, (string)literal) : (int?)null;
        }

        private static string Word(string text, ref int pos)
        {
            while (pos < text.Length && text[pos] == ' ') pos++;
            int start = pos;
            while (pos < text.Length && text[pos] != ' ') pos++;
            if (pos == start) throw new FormatException("Unexpected end of " + text);
            return text.Substring(start, pos - start);
        }

        private static object Literal(string text, ref int pos)
        {
            while (pos < text.Length && text[pos] == ' ') pos++;
            int quote = text.IndexOf('\'', pos);
            if (quote < 0 || text.IndexOf(' ', pos, quote - pos) >= 0)
            {
                string word = Word(text, ref pos);
                decimal number;
                if (word == "true" || word == "false") return word == "true";
                if (decimal.TryParse(word, NumberStyles.Number, CultureInfo.InvariantCulture, out number)) return number;
                throw new FormatException("Unreadable literal '" + word + "'");
            }
            string prefix = text.Substring(pos, quote - pos);
            pos = quote + 1;
            string quoted = "";
            while (true)
            {
                int end = text.IndexOf('\'', pos);
                if (end < 0) throw new FormatException("Unclosed quote in " + text);
                quoted += text.Substring(pos, end - pos);
                pos = end + 1;
                if (pos < text.Length && text[pos] == '\'') { quoted += "'"; pos++; } else break;
            }
            switch (prefix)
            {
                case "": return quoted;
                case "guid": return Guid.Parse(quoted);
                case "datetime": return DateTime.Parse(quoted, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                default: throw new FormatException("Unknown literal type '" + prefix + "'");
            }
        }
    }
}
