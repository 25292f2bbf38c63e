// Stand-in for the ink compiler's parse step (Ink.InkParser): builds the Ink.Parsed tree from the ink subset the stories use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ink.Parsed;

namespace Ink
{
    // Knots, stitches, text lines with tags, glue, diverts, choices (* + [ ]) and gathers; anything else is refused.
    public class InkParser
    {
        readonly string source;

        public InkParser(string str) { source = str; }

        public Story Parse()
        {
            var story = new Story { content = new List<Parsed.Object>() };
            FlowBase flow = story;
            Knot knot = null;
            var items = new List<Parsed.Object>();
            void Finish()
            {
                int d = items.Select(Depth).FirstOrDefault(x => x > 0);
                flow.content.Insert(0, BuildWeave(items, Math.Max(d - 1, 0)));
                items = new List<Parsed.Object>();
            }
            var lines = Regex.Replace(source, @"/\*.*?\*/", "", RegexOptions.Singleline).Split('\n');
            for (int n = 0; n < lines.Length; n++)
            {
                var l = Regex.Replace(lines[n], @"(?<!\\)//.*", "").Trim();
                if (l.Length == 0 || l.StartsWith("TODO")) continue;
                // Logic lines, VAR, CONST, LIST, INCLUDE and EXTERNAL declarations, threads and
                // any unescaped brace stop the parse with NotSupportedException in this stub,
                // unlike the ink compiler, which parses all of them.
                if (Regex.IsMatch(l, @"^(~|VAR |CONST |LIST |INCLUDE |EXTERNAL |<-)|(?<!\\)[{}]"))
                    throw new NotSupportedException($"ink line {n + 1} is outside the supported subset: {l}");
                var h = Regex.Match(l, @"^(=+)\s*(function\s+)?(\w+)\s*(?:\(([^)]*)\))?\s*=*$");
                if (h.Success)
                {
                    Finish();
                    flow = h.Groups[1].Length > 1 ? new Knot() : new Stitch();
                    flow.content = new List<Parsed.Object>();
                    flow.identifier = Id(h.Groups[3].Value);
                    flow.isFunction = h.Groups[2].Success;
                    if (h.Groups[4].Success)
                        flow.arguments = h.Groups[4].Value.Split(',', StringSplitOptions.RemoveEmptyEntries)
                            .Select(a => new FlowBase.Argument { isByReference = a.Trim().StartsWith("ref "), identifier = Id(a.Trim().Split(' ').Last()) }).ToList();
                    (flow is Knot || knot == null ? (FlowBase)story : knot).content.Add(flow);
                    if (flow is Knot k) knot = k;
                    continue;
                }
                char mark = l[0];
                if (mark != '*' && mark != '+' && (mark != '-' || l.StartsWith("->")))
                {
                    items.AddRange(Line(l));
                    continue;
                }
                int i = 0, depth = 0;
                for (; i < l.Length && (l[i] == mark || l[i] == ' ' || l[i] == '\t') && !l.Substring(i).StartsWith("->"); i++)
                    if (l[i] == mark) depth++;
                Identifier label = null;
                var lm = Regex.Match(l.Substring(i), @"^\((\w+)\)\s*");
                if (lm.Success) label = Id(lm.Groups[1].Value);
                var rest = l.Substring(i + lm.Length);
                if (mark == '-')
                {
                    items.Add(new Gather { identifier = label, indentationDepth = depth });
                    if (rest.Length > 0) items.AddRange(Line(rest));
                }
                else items.Add(MakeChoice(rest, depth, mark == '*', label));
            }
            Finish();
            return story;
        }

        static Identifier Id(string s) => new Identifier { name = s };

        static int Depth(Parsed.Object o) => o is Choice c ? c.indentationDepth : o is Gather g ? g.indentationDepth : 0;

        // Deeper choices and gathers, with the content after them, go into a nested weave.
        static Weave BuildWeave(List<Parsed.Object> items, int level)
        {
            var w = new Weave { baseIndentIndex = level, content = new List<Parsed.Object>() };
            for (int i = 0; i < items.Count;)
            {
                if (Depth(items[i]) <= level + 1)
                {
                    w.content.Add(items[i++]);
                    continue;
                }
                int j = i + 1;
                while (j < items.Count && (Depth(items[j]) == 0 || Depth(items[j]) > level + 1)) j++;
                w.content.Add(BuildWeave(items.GetRange(i, j - i), level + 1));
                i = j;
            }
            return w;
        }

        // A line ends with a newline text, unless it holds only tags (they go with the next line) or only diverts.
        static List<Parsed.Object> Line(string s)
        {
            var r = Mixed(s);
            if (!(r[0] is Tag) && !r.All(o => o is Divert)) r.Add(new Text { text = "\n" });
            return r;
        }

        static Choice MakeChoice(string s, int depth, bool once, Identifier label)
        {
            var m = Regex.Match(s, @"^((?:\\.|[^\\\[])*)\[((?:\\.|[^\\\]])*)\](.*)$");
            string start = m.Success ? m.Groups[1].Value : s, inner = m.Success ? m.Groups[3].Value : "";
            var innerItems = Mixed(inner);
            innerItems.Add(new Text { text = "\n" });
            var c = new Choice
            {
                indentationDepth = depth, onceOnly = once, identifier = label,
                startContent = start.Length > 0 ? Wrap(Mixed(start)) : null,
                choiceOnlyContent = m.Success ? Wrap(Mixed(m.Groups[2].Value)) : null,
                innerContent = Wrap(innerItems)
            };
            c.content = new List<Parsed.Object> { c.startContent, c.choiceOnlyContent, c.innerContent }.Where(x => x != null).ToList();
            return c;
        }

        static ContentList Wrap(List<Parsed.Object> items) => new ContentList { content = items };

        // Text with escapes, glue, diverts and tags (a tag runs to the next '#' or the end).
        static List<Parsed.Object> Mixed(string s)
        {
            var r = new List<Parsed.Object>();
            var sb = new StringBuilder();
            bool tag = false;
            void Flush()
            {
                if (sb.Length > 0) r.Add(new Text { text = sb.ToString() });
                sb.Clear();
            }
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i], next = i + 1 < s.Length ? s[i + 1] : '\0';
                if (c == '\\' && next != '\0') sb.Append(s[++i]);
                else if (c == '#')
                {
                    Flush();
                    if (tag) r.Add(new Tag());
                    r.Add(new Tag { isStart = true });
                    tag = true;
                    while (i + 1 < s.Length && char.IsWhiteSpace(s[i + 1])) i++;
                }
                else if (c == '<' && next == '>')
                {
                    Flush();
                    r.Add(new Glue());
                    i++;
                }
                else if (c == '-' && next == '>' && !tag)
                {
                    Flush();
                    var m = Regex.Match(s.Substring(i + 2), @"^\s*([\w.]*)");
                    var parts = m.Groups[1].Value.Split('.', StringSplitOptions.RemoveEmptyEntries);
                    r.Add(new Divert { target = new Parsed.Path { components = parts.Select(Id).ToList() }, isEmpty = parts.Length == 0 });
                    i += 1 + m.Length;
                }
                else sb.Append(c);
            }
            Flush();
            if (tag) r.Add(new Tag());
            return r;
        }
    }
}
