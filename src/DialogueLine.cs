/*
 * Splits a plain story line at the first colon into a speaker and the spoken text, e.g. "Bob: Hi:
 * there" gives actor "Bob" and dialogue "Hi: there".
 */
using System.Linq;
using UnityEngine;

public class DialogueLine : BaseStoryLine
{
    public string actor = "";
    public string dialogue = "";

    public static new DialogueLine Parse(string rawText)
    {
        var split = rawText.Split(":").ToList();
        // Without a colon the whole text becomes dialogue with an empty actor, which StoryManager
        // treats as narration.
        if (split.Count < 2) split.Insert(0, "");

        return new DialogueLine()
        {
            rawText = rawText,
            actor = split[0].Trim(),
            dialogue = string.Join(":", split.Skip(1)).Trim(),
        };
    }

    public override string ToString()
    {
        if (string.IsNullOrEmpty(actor)) return dialogue;
        return $"{actor}: {dialogue}";
    }
}
