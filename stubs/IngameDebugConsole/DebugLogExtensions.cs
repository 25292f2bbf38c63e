// Stand-in for In-game Debug Console's extensions (IngameDebugConsole.Extensions): the command-line splitter.
using System.Collections.Generic;
using System.Text;

namespace IngameDebugConsole.Extensions
{
    public static class DebugLogExtensions
    {
        // Splits at spaces; "quoted" or 'quoted' text is one argument without its quotes, and (..), [..], {..} keep their spaces.
        internal static List<string> SplitArguments(this string line)
        {
            var tokens = new List<string>();
            var token = new StringBuilder();
            char quote = '\0';
            int depth = 0;
            bool quoted = false;
            foreach (char c in line)
            {
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                    else token.Append(c);
                    continue;
                }
                if ((c == '"' || c == '\'') && depth == 0 && token.Length == 0) { quote = c; quoted = true; continue; }
                if (char.IsWhiteSpace(c) && depth == 0)
                {
                    if (token.Length > 0 || quoted) tokens.Add(token.ToString());
                    token.Clear();
                    quoted = false;
                    continue;
                }
                if (c == '(' || c == '[' || c == '{') depth++;
                else if ((c == ')' || c == ']' || c == '}') && depth > 0) depth--;
                token.Append(c);
            }
            if (token.Length > 0 || quoted) tokens.Add(token.ToString());
            return tokens;
        }
    }
}
