// Stand-in for Pinyin4Net (hyjiacan.py4n): hanzi to pinyin from a tone-numbered table embedded as pinyin.txt.
using System;
using System.Collections.Generic;
using System.IO;

namespace hyjiacan.py4n
{
    [Flags]
    public enum PinyinFormat { WITHOUT_TONE = 1, WITH_V = 2 }

    public class PinyinItem : List<string>
    {
        public char RawChar { get; }
        public bool IsHanzi { get; }

        public PinyinItem(char rawChar, IEnumerable<string> pinyins) : base(pinyins ?? Array.Empty<string>())
        {
            RawChar = rawChar;
            IsHanzi = pinyins != null;
        }
    }

    public static class Pinyin4Net
    {
        static Dictionary<char, string[]> _table;

        // Readings with tone numbers (5 = neutral) and ü written as v, most common first; null when the table lacks c.
        internal static string[] Readings(char c)
        {
            if (_table == null)
            {
                var table = new Dictionary<char, string[]>();
                using var reader = new StreamReader(typeof(Pinyin4Net).Assembly.GetManifestResourceStream("pinyin.txt"));
                foreach (string entry in reader.ReadToEnd().Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                    table[entry[0]] = entry.Substring(1).Split(',');
                _table = table;
            }
            return _table.TryGetValue(c, out string[] readings) ? readings : null;
        }

        internal static bool IsHanzi(char c) => c >= '\u3400' && c <= '\u9FFF' || c >= '\uF900' && c <= '\uFAFF';

        public static List<PinyinItem> GetPinyinArray(string text, PinyinFormat format)
        {
            var items = new List<PinyinItem>();
            foreach (char c in text)
            {
                string[] readings = Readings(c);
                if (readings == null && IsHanzi(c))
                    throw new KeyNotFoundException($"The pinyin table has no reading for '{c}' (U+{(int)c:X4}); add it to pinyin.txt.");
                items.Add(new PinyinItem(c, readings == null ? null : Array.ConvertAll(readings, r => Format(r, format))));
            }
            return items;
        }

        static string Format(string reading, PinyinFormat format)
        {
            if ((format & PinyinFormat.WITHOUT_TONE) != 0) reading = reading.TrimEnd('1', '2', '3', '4', '5');
            return (format & PinyinFormat.WITH_V) != 0 ? reading : reading.Replace("v", "u:");
        }
    }
}
