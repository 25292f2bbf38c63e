// Stand-in for Unidecode.NET and UnidecodeSharpFork: transliterates Latin, Greek, Cyrillic and hanzi text to ASCII.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Unidecode.NET
{
    public static class Unidecoder
    {
        static readonly Dictionary<char, string> Table = BuildTable();

        static Dictionary<char, string> BuildTable()
        {
            var table = new Dictionary<char, string>();
            void Add(string chars, string ascii, bool withCapitals)
            {
                string[] values = ascii.Split(' ');
                for (int i = 0; i < chars.Length; i++)
                {
                    table[chars[i]] = values[i];
                    if (withCapitals && values[i].Length > 0)
                        table[char.ToUpperInvariant(chars[i])] = char.ToUpperInvariant(values[i][0]) + values[i].Substring(1);
                }
            }
            Add("ßẞæÆøØœŒłŁđĐðÐþÞıħĦŋŊ", "ss SS ae AE o O oe OE l L d D d D th TH i h H ng NG", false);
            Add("‘’‚‛“”„«»–—…•", "' ' , ' \" \" \" << >> - - ... *", false);
            Add("αβγδεζηθικλμνξοπρστυφχψως", "a b g d e z e th i k l m n ks o p r s t u ph kh ps o s", true);
            Add("абвгдежзиклмнопрстуфхцчшщъыьэюяєіґ", "a b v g d e zh z i k l m n o p r s t u f kh ts ch sh shch \" y ' e iu ia ie i g", true);
            return table;
        }

        /// <summary>
        /// Only characters in the table, whitespace and those the pinyin lookup knows are
        /// transliterated here, the rest become '?'; Unidecode.NET covers far more scripts from its
        /// own tables.
        /// </summary>
        public static string Unidecode(this string text)
        {
            var sb = new StringBuilder(text.Length);
            foreach (char c in text.Normalize(NormalizationForm.FormD))
            {
                if (c < 0x80) sb.Append(c);
                else if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark) continue;
                else if (Table.TryGetValue(c, out string ascii)) sb.Append(ascii);
                else if (char.IsWhiteSpace(c)) sb.Append(' ');
                else if (hyjiacan.py4n.Pinyin4Net.Readings(c) is string[] pinyin)
                    sb.Append(char.ToUpperInvariant(pinyin[0][0])).Append(pinyin[0][1..^1].Replace('v', 'u')).Append(' ');
                else sb.Append('?');
            }
            return sb.ToString();
        }
    }
}

namespace UnidecodeSharpFork
{
    public static class Unidecoder
    {
        public static string Unidecode(this string text) => global::Unidecode.NET.Unidecoder.Unidecode(text);
    }
}
