using System;
using System.Collections.Generic;
using System.Text;

public static class StringUtils
{
    /// <summary>
    /// Null and empty text come back as they are.
    /// </summary>
    public static string CapitalizeFirst(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        return text.Substring(0, 1).ToUpperCustom() + text.Substring(1);
    }

    /// <summary>
    /// Removes each pair of delimiters and reports the text between them with its index and length
    /// in the returned text: "a `b` c" gives "a b c" and ("b", 2, 1). An unpaired delimiter stays
    /// as text.
    /// </summary>
    public static (string outputed, IEnumerable<(string match, int index, int length)>) GetWordsSurroundedBy(this string text, string delimiter)
    {
        var outputed = new StringBuilder();
        var words = new List<(string match, int index, int length)>();
        int offset = 0;
        int start = text.IndexOf(delimiter, StringComparison.Ordinal);
        while (start >= 0)
        {
            int end = text.IndexOf(delimiter, start + delimiter.Length, StringComparison.Ordinal);
            if (end < 0) break;
            outputed.Append(text, offset, start - offset);
            string match = text.Substring(start + delimiter.Length, end - start - delimiter.Length);
            words.Add((match, outputed.Length, match.Length));
            outputed.Append(match);
            offset = end + delimiter.Length;
            start = text.IndexOf(delimiter, offset, StringComparison.Ordinal);
        }
        outputed.Append(text, offset, text.Length - offset);
        return (outputed.ToString(), words);
    }

    /// <summary>
    /// Invariant upper-casing leaves ß as it is, so it becomes capital ẞ here.
    /// </summary>
    public static string ToUpperCustom(this string text)
    {
        return text.ToUpperInvariant().Replace('ß', 'ẞ');
    }

    public static string ToLowerCustom(this string text)
    {
        return text.ToLowerInvariant().Replace('ẞ', 'ß');
    }
}
