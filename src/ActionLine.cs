/*
 * Parses a story line that begins with "@" into a command: an optional "!" right after the "@"
 * marks it as not awaited, the first whitespace-separated token is the action and the rest are its
 * parameters.
 */
using System.Linq;
using System.Collections.Generic;

public class ActionLine : BaseStoryLine
{
    public bool isWaitToComplete = true;
    public string action = "";
    public List<string> parameters = new List<string>();

    public string commandLine = "";


    public static new ActionLine Parse(string rawText)
    {
        string workText = rawText;
        // Only lines starting with "@" are commands, so a null return lets the caller try the
        // dialogue parser next.
        if (!workText.StartsWith("@")) return null;
        workText = workText.Substring(1);

        bool isWaitToComplete = true;
        if (workText.StartsWith("!"))
        {
            isWaitToComplete = false;
            workText = workText.Substring(1);
        }

        List<string> split = TextUtil.SplitByWhiteSpace(workText);

        // A bare "@" or "@!" gives no tokens and so is not a command.
        if (split.Count < 1) return null;

        return new ActionLine()
        {
            rawText = rawText,
            isWaitToComplete = isWaitToComplete,
            action = split[0],
            parameters = split.Skip(1).ToList(),
            commandLine = workText,
        };
    }

    /// <summary>
    /// Rebuilds the command text, e.g. "@!walk A B" gives back "@!walk A B".
    /// </summary>
    public override string ToString()
    {
        return $"@{(isWaitToComplete ? "" : "!")}{commandLine}";
    }
}
