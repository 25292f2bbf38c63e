// Part of the stand-in leaderboard server: reads a GraphQL request with one root field (arguments, flat selection).
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    sealed class GraphQl
    {
        readonly string s;
        readonly JObject vars;
        int i;

        GraphQl(string s, JObject vars) { this.s = s; this.vars = vars; }

        /// <summary>
        /// Reads only the first root field and a flat selection; unlike a GraphQL server, further
        /// root fields are ignored, and fragments or nested selections throw.
        /// </summary>
        public static (string field, string alias, JObject args, List<string> fields) Parse(string text, JObject variables)
        {
            var p = new GraphQl(text, variables);
            if (!p.Peek('{'))
            {
                p.Name();
                if (!p.Peek('{') && !p.Peek('(')) p.Name();
                if (p.Eat('(')) while (p.s[p.i++] != ')') { }
            }
            p.Expect('{');
            string alias = null, field = p.Name();
            if (p.Eat(':')) { alias = field; field = p.Name(); }
            var args = new JObject();
            if (p.Eat('('))
                while (!p.Eat(')')) { var n = p.Name(); p.Expect(':'); args[n] = p.Value(); }
            var fields = new List<string>();
            if (p.Eat('{'))
                while (!p.Eat('}')) fields.Add(p.Name());
            return (field, alias, args, fields);
        }

        void Ws()
        {
            while (i < s.Length && (char.IsWhiteSpace(s[i]) || s[i] == ',' || s[i] == '#'))
                if (s[i] == '#') while (i < s.Length && s[i] != '\n') i++;
                else i++;
        }

        bool Peek(char c) { Ws(); return i < s.Length && s[i] == c; }
        bool Eat(char c) { if (!Peek(c)) return false; i++; return true; }
        void Expect(char c) { if (!Eat(c)) throw new FormatException($"Syntax Error: expected '{c}' at {i}"); }

        string Name()
        {
            Ws();
            int start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
            if (i == start) throw new FormatException($"Syntax Error: expected a name at {i}");
            return s.Substring(start, i - start);
        }

        JToken Value()
        {
            Ws();
            char c = s[i];
            if (c == '$') { i++; return vars?[Name()]?.DeepClone() ?? JValue.CreateNull(); }
            if (Eat('['))
            {
                var a = new JArray();
                while (!Eat(']')) a.Add(Value());
                return a;
            }
            if (Eat('{'))
            {
                var o = new JObject();
                while (!Eat('}')) { var n = Name(); Expect(':'); o[n] = Value(); }
                return o;
            }
            int start = i;
            if (c == '"')
            {
                for (i++; s[i] != '"'; i++) if (s[i] == '\\') i++;
                i++;
                return System.Text.Json.JsonSerializer.Deserialize<string>(s.Substring(start, i - start));
            }
            if (c == '-' || char.IsDigit(c))
            {
                while (i < s.Length && "+-.eE0123456789".IndexOf(s[i]) >= 0) i++;
                var num = s.Substring(start, i - start);
                return num.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 ? new JValue(long.Parse(num)) : new JValue(double.Parse(num, CultureInfo.InvariantCulture));
            }
            return Name() switch { "true" => new JValue(true), "false" => new JValue(false), "null" => JValue.CreateNull(), var word => new JValue(word) };
        }
    }
}
