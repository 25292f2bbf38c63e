// Stand-in for the ink runtime's Story (Ink.Runtime.Story): steps through compiled ink JSON line by line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Ink.Runtime
{
    public class Story
    {
        public event Action<string, ErrorType> onError;
        public StoryState state { get; } = new StoryState();
        public List<string> currentTags { get; } = new List<string>();
        public List<Choice> currentChoices { get; } = new List<Choice>();
        public Container mainContentContainer { get; }
        public bool canContinue => container != null;

        sealed class TagV { public string text; }

        Container container;
        int index;
        readonly List<object> stack = new List<object>();
        readonly Stack<StringBuilder> caps = new Stack<StringBuilder>();
        readonly Stack<(Container c, int i, bool ev)> calls = new Stack<(Container, int, bool)>();
        readonly Dictionary<string, object> vars = new Dictionary<string, object>(), temps = new Dictionary<string, object>();
        readonly Dictionary<Container, int> visits = new Dictionary<Container, int>();
        readonly StringBuilder line = new StringBuilder(), tag = new StringBuilder(), carry = new StringBuilder();
        bool inEval, inTag, nl, glue, stopAfter;
        int turn;
        Choice fallback;

        public Story(string json)
        {
            // Only root is read: there is no inkVersion check and listDefs is ignored, whereas the
            // ink runtime refuses JSON whose inkVersion is missing or incompatible.
            mainContentContainer = (Container)Object.Load(JObject.Parse(json.TrimStart('\uFEFF'))["root"]);
            if (mainContentContainer.named.TryGetValue("global decl", out var g))
            {
                Go(g);
                Run();
            }
            Go(mainContentContainer);
        }

        public SearchResult ContentAtPath(Path path) => new SearchResult { correctObj = Resolve(mainContentContainer, path) };

        public void ChoosePathString(string path)
        {
            var p = new Path(path);
            var t = Resolve(mainContentContainer, p);
            currentChoices.Clear();
            calls.Clear();
            carry.Clear();
            fallback = null;
            inEval = inTag = false;
            if (t == null) Error("No content at path: " + path);
            else if (p.parts.Length == 0) container = null;
            else Go(t);
        }

        public void ChooseChoiceIndex(int index)
        {
            var c = currentChoices[index];
            currentChoices.Clear();
            fallback = null;
            turn++;
            Go(c.target);
        }

        public string Continue()
        {
            // With no content left, this stub reports through onError and returns an empty string;
            // the ink runtime throws here whether or not a handler is set.
            if (container == null)
            {
                Error("Can't continue: no more content");
                return "";
            }
            currentTags.Clear();
            line.Clear().Append(carry);
            carry.Clear();
            nl = glue = stopAfter = false;
            Run();
            while (container == null && currentChoices.Count == 0 && fallback != null)
            {
                Go(fallback.target);
                fallback = null;
                Run();
            }
            var s = Clean(line.ToString());
            return nl ? s + "\n" : s;
        }

        void Error(string msg)
        {
            // Errors surface at once in this stub, and with a handler they also end the flow; the
            // ink runtime collects them while continuing and reports them afterwards.
            if (onError == null) throw new Exception(msg);
            container = null;
            onError(msg, ErrorType.Error);
        }

        static string Clean(string s) => Regex.Replace(s, "[ \t]+", " ").Trim();

        Object Resolve(Object from, Path p)
        {
            var o = p.relative ? from : mainContentContainer;
            foreach (var s in p.parts)
            {
                var c = o as Container;
                if (s == "^") o = o.parent;
                else if (c == null) return null;
                else if (int.TryParse(s, out var i)) o = i < c.content.Count ? c.content[i] : null;
                else o = c.named.GetValueOrDefault(s);
                if (o == null) return null;
            }
            return o;
        }

        void Go(Object t)
        {
            if (t is Container c) Enter(c);
            else
            {
                container = t.parent;
                index = container.content.IndexOf(t);
            }
        }

        void Enter(Container c)
        {
            container = c;
            index = 0;
            // Every entered container counts a visit, whatever its #f flags say; the ink runtime
            // counts only containers whose flags ask for it.
            visits[c] = visits.GetValueOrDefault(c) + 1;
        }

        // Moves the pointer onto the next plain object: out of finished containers, into nested ones.
        void Normalize()
        {
            while (container != null)
            {
                if (index >= container.content.Count)
                {
                    int k = container.parent?.content.IndexOf(container) ?? -1;
                    if (k >= 0)
                    {
                        container = container.parent;
                        index = k + 1;
                    }
                    else if (calls.Count > 0) Return();
                    else container = null;
                }
                else if (container.content[index] is Container c) Enter(c);
                else break;
            }
        }

        // Runs until a finished line is followed by new text (which is left for the next Continue) or the flow stops.
        void Run()
        {
            for (Normalize(); container != null && !stopAfter; Normalize())
            {
                var o = container.content[index];
                if (nl && !glue && !inEval && !inTag && caps.Count == 0 && (o is Value { value: string } || o is Op { kind: "#" or "tag" })) break;
                state.previousPointer = new Pointer { container = container };
                index++;
                Exec(o);
            }
        }

        void Return()
        {
            var r = calls.Pop();
            container = r.c;
            index = r.i;
            inEval = r.ev;
        }

        object Pop()
        {
            var x = stack[^1];
            stack.RemoveAt(stack.Count - 1);
            return x;
        }

        object Var(string name) => temps.TryGetValue(name, out var v) ? v : vars.GetValueOrDefault(name);

        static bool Truth(object x) => x switch
        {
            bool b => b,
            int i => i != 0,
            float f => f != 0,
            string s => s.Length > 0,
            null => false,
            _ => true
        };

        static string Str(object x) => x switch
        {
            float f => f.ToString(CultureInfo.InvariantCulture),
            bool b => b ? "true" : "false",
            _ => x?.ToString() ?? ""
        };

        void Out(string s)
        {
            if (inTag) tag.Append(s);
            else if (caps.Count > 0) caps.Peek().Append(s);
            else if (s == "\n") nl |= line.ToString().Trim().Length > 0;
            else if (nl && !glue)
            {
                carry.Append(s);
                stopAfter = true;
            }
            else
            {
                if (s.Trim().Length > 0) nl = glue = false;
                line.Append(s);
            }
        }

        void Divert(Op op)
        {
            var t = Resolve(op, op.targetInVariable ? (Path)Var(op.argument) : new Path(op.argument));
            if (t == null) Error("Divert target not found: " + op.argument);
            else Go(t);
        }

        void Exec(Object o)
        {
            if (o is Value val)
            {
                if (inEval) stack.Add(val.value);
                else Out(Str(val.value));
                return;
            }
            var op = (Op)o;
            switch (op.kind)
            {
                case "ev": inEval = true; break;
                case "/ev": inEval = false; break;
                case "str": caps.Push(new StringBuilder()); inEval = false; break;
                case "/str": stack.Add(caps.Pop().ToString()); inEval = true; break;
                case "out": Out(Str(Pop())); break;
                case "pop": Pop(); break;
                case "du": stack.Add(stack[^1]); break;
                case "nop": break;
                case "void": stack.Add(null); break;
                case "<>": glue = true; break;
                case "#": inTag = true; tag.Clear(); break;
                case "/#":
                    inTag = false;
                    if (caps.Count > 0) stack.Add(new TagV { text = Clean(tag.ToString()) });
                    else currentTags.Add(Clean(tag.ToString()));
                    break;
                case "tag": currentTags.Add(op.argument); break;
                case "done": container = null; break;
                case "end": container = null; calls.Clear(); break;
                case "visit": stack.Add(visits.GetValueOrDefault(container) - 1); break;
                case "seq":
                    int n = Convert.ToInt32(Pop()), count = Convert.ToInt32(Pop());
                    // The shuffle is seeded only by the loop number count / n, so it repeats its
                    // order across runs and across sequences; the ink runtime also mixes in the
                    // sequence's path and the story seed. With n = 3 and count = 4, the seed is 1
                    // and element 1 of that seed's permutation is taken.
                    var rnd = new Random(count / n);
                    stack.Add(Enumerable.Range(0, n).OrderBy(_ => rnd.Next()).ElementAt(count % n));
                    break;
                case "choiceCnt": stack.Add(currentChoices.Count); break;
                case "turns": stack.Add(turn); break;
                case "->":
                    if (!op.conditional || Truth(Pop())) Divert(op);
                    break;
                case "f()":
                case "->t->":
                    calls.Push((container, index, inEval));
                    inEval = false;
                    Divert(op);
                    break;
                case "~ret": Return(); break;
                case "->->":
                    if (Pop() is Path to) Go(Resolve(op, to));
                    else Return();
                    break;
                case "*": MakeChoice(op); break;
                case "VAR?": stack.Add(Var(op.argument)); break;
                case "CNT?": stack.Add(visits.GetValueOrDefault(Resolve(op, new Path(op.argument)) as Container)); break;
                case "VAR=": vars[op.argument] = Pop(); break;
                // Temporaries share one dictionary for the whole story and are never cleared in
                // this stub; the ink runtime keeps them per call-stack frame.
                case "temp=": temps[op.argument] = Pop(); break;
                default:
                    // External function calls, list operations and any native function outside
                    // Native's list end here as unsupported content; the ink runtime runs them.
                    if (!Native(op.kind)) Error("Unsupported ink content: " + op);
                    break;
            }
        }

        bool Native(string k)
        {
            if (k == "!")
            {
                stack.Add(!Truth(Pop()));
                return true;
            }
            if (k == "_" || k == "~")
            {
                var x = Pop();
                stack.Add(x is float f ? -f : -Convert.ToInt32(x));
                return true;
            }
            if (!"+ - * / % == != < > <= >= && || MIN MAX".Split(' ').Contains(k)) return false;
            object b = Pop(), a = Pop(), r;
            if (a is string || b is string)
                r = k switch { "+" => Str(a) + Str(b), "==" => Str(a) == Str(b), "!=" => Str(a) != Str(b), _ => null };
            else
            {
                double x = Convert.ToDouble(a), y = Convert.ToDouble(b);
                bool fl = a is float || b is float;
                r = k switch
                {
                    "+" => x + y, "-" => x - y, "*" => x * y, "/" => fl ? x / y : Math.Truncate(x / y), "%" => x % y,
                    "MIN" => Math.Min(x, y), "MAX" => Math.Max(x, y),
                    "==" => x == y, "!=" => x != y, "<" => x < y, ">" => x > y, "<=" => x <= y, ">=" => x >= y,
                    "&&" => Truth(a) && Truth(b), _ => Truth(a) || Truth(b)
                };
                if (r is double d) r = fl ? (float)d : (int)d;
            }
            stack.Add(r);
            return true;
        }

        string PopText(List<string> tags)
        {
            object x;
            while ((x = Pop()) is TagV t) tags.Insert(0, t.text);
            return Str(x);
        }

        void MakeChoice(Op op)
        {
            var tags = new List<string>();
            bool show = (op.flags & 1) == 0 || Truth(Pop());
            string only = (op.flags & 4) != 0 ? PopText(tags) : "", start = (op.flags & 2) != 0 ? PopText(tags) : "";
            while (stack.Count > 0 && stack[^1] is TagV) tags.Insert(0, ((TagV)Pop()).text);
            var target = (Container)Resolve(op, new Path(op.argument));
            if (!show || (op.flags & 16) != 0 && visits.GetValueOrDefault(target) > 0) return;
            var c = new Choice { text = Clean(start + only), tags = tags, target = target };
            if ((op.flags & 8) != 0) fallback ??= c;
            else currentChoices.Add(c);
        }
    }
}
