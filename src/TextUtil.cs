using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Hangul syllables to and from their jamo (compatibility letters), and text splitting.
/// </summary>
public static class TextUtil
{
    const string Initials = "ㄱㄲㄴㄷㄸㄹㅁㅂㅃㅅㅆㅇㅈㅉㅊㅋㅌㅍㅎ";
    const string Finals = "\0ㄱㄲㄳㄴㄵㄶㄷㄹㄺㄻㄼㄽㄾㄿㅀㅁㅂㅄㅅㅆㅇㅈㅊㅋㅌㅍㅎ";

    /// <summary>
    /// Compound vowels and finals as the keys typed for them, in medial or final order.
    /// </summary>
    static readonly string[] MedialKeys = "ㅏ ㅐ ㅑ ㅒ ㅓ ㅔ ㅕ ㅖ ㅗ ㅗㅏ ㅗㅐ ㅗㅣ ㅛ ㅜ ㅜㅓ ㅜㅔ ㅜㅣ ㅠ ㅡ ㅡㅣ ㅣ".Split(' ');
    static readonly string[] FinalKeys = " ㄱ ㄲ ㄱㅅ ㄴ ㄴㅈ ㄴㅎ ㄷ ㄹ ㄹㄱ ㄹㅁ ㄹㅂ ㄹㅅ ㄹㅌ ㄹㅍ ㄹㅎ ㅁ ㅂ ㅂㅅ ㅅ ㅆ ㅇ ㅈ ㅊ ㅋ ㅌ ㅍ ㅎ".Split(' ');

    /// <summary>
    /// The consonants typed with one key that can also close a syllable.
    /// </summary>
    public static readonly IEnumerable<char> SimpleConsonantJamo = "ㄱㄴㄷㄹㅁㅂㅅㅇㅈㅊㅋㅌㅍㅎ";
    public static readonly IEnumerable<char> SimpleVowelJamo = "ㅏㅑㅓㅕㅗㅛㅜㅠㅡㅣ";

    /// <summary>
    /// A syllable gives the jamo keys that type it (한 gives "ㅎㅏㄴ", 왜 gives "ㅇㅗㅐ"); any other
    /// character gives itself.
    /// </summary>
    public static string toJamo(char c)
    {
        int index = c - '가';
        if (index < 0 || index > '힣' - '가') return c.ToString();
        return Initials[index / 588] + MedialKeys[index % 588 / 28] + FinalKeys[index % 28];
    }

    /// <summary>
    /// '\0' as the final consonant gives an open syllable: ('ㄱ', 'ㅏ', '\0') gives 가.
    /// </summary>
    public static char fromJamo(char initial, char medial, char final)
    {
        return (char)('가' + (Initials.IndexOf(initial) * 21 + medial - 'ㅏ') * 28 + Finals.IndexOf(final));
    }

    public static List<string> SplitByWhiteSpace(string text)
    {
        return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
    }
}
