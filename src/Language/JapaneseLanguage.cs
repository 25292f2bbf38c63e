/*
 * Turns Japanese text into WordMatch trees, using a lookup database that is deserialized once from
 * a JSON text asset. For hinted input, SplitWordMatch first breaks each part into one-character
 * pieces and offers each katakana character alongside its hiragana form. ExpandWordMatch then
 * greedily regroups runs of up to three pieces into database entries, and AttachOriginal keeps the
 * written form as an alternative within each entry. HiraganaToWordMatch and
 * PossibleKatakanaToHiragana build trees directly from strings with the same greedy lookup. Static
 * helpers classify characters by Unicode range and convert katakana to hiragana.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using WordMatch;

namespace Language
{
    public class JapaneseLanguage : SingletonSO<JapaneseLanguage>
    {
        public TextAsset jsonDatabase;

        private WordMatchDatabase _database;

        public WordMatchDatabase database
        {
            get
            {
                // The first access parses the asset's text and caches the result, so later edits
                // to the asset are not seen.
                if (_database != null) return _database;
                else return _database = JsonConvert.DeserializeObject<WordMatchDatabase>(jsonDatabase?.text);
            }
        }

        public WordMatchBase JapaneseHintedToWordMatch(WordMatchBase japaneseWord)
        {
            // Splitting first gives every part a single reading character, which ExpandWordMatch
            // requires before it will regroup anything.
            return ExpandWordMatch(SplitWordMatch(japaneseWord));
        }

        public WordMatchSequence SplitWordMatch(WordMatchBase oriWordMatch)
        {
            // A lone part that is not a sequence is treated as a one-part sequence.
            List<WordMatchBase> wordMatchBases = new() { oriWordMatch };
            if (oriWordMatch is WordMatchSequence sequence)
            {
                wordMatchBases = sequence.parts;
            }

            return new WordMatchSequence(wordMatchBases.SelectMany(part =>
            {
                IEnumerable<WordMatchBase> fallbackPart = Enumerable.Repeat(part, 1);

                if (part is WordMatchChoice choice)
                {
                    // Only a simple choice with a one-character primary and a reading of two or
                    // more characters is split; every other choice passes through unchanged.
                    if (!choice.isSimple) return fallbackPart;
                    string primary = choice.primaryText;
                    string secondary = choice.secondaryText;
                    if (primary.Length == 0 || secondary.Length == 0) return fallbackPart;
                    if (primary.Length != 1) return fallbackPart;
                    if (secondary.Length == 1) return fallbackPart;
                    // For example, primary "日" with reading "にち" becomes two choices: the first
                    // pairs WordMatchNever.Default with "に", and the last pairs "日" with "ち". The
                    // written character is therefore attached only to the final reading character.
                    return secondary.ToCharArray().Select((ch, index) => new WordMatchChoice(
                        (index >= secondary.Length - 1) ? (object)primary : WordMatchNever.Default, ch.ToString()));
                }

                if (part is WordMatchSimple simple)
                {
                    // Each character becomes its own part; a katakana character other than ー
                    // becomes a choice of itself and its hiragana. For example, "アい" gives
                    // choice("ア", "あ") followed by simple("い").
                    return simple.value.ToCharArray().Select((ch, index) =>
                    {
                        if (IsKatakanaExcludeChoonpu(ch))
                        {
                            return new WordMatchChoice(ch.ToString(), ConvertKatakanaToHiragana(ch).ToString()) as WordMatchBase;
                        }
                        else
                        {
                            return new WordMatchSimple(ch.ToString());
                        }
                    });
                }

                return fallbackPart;
            }));
        }

        public WordMatchBase ExpandWordMatch(WordMatchBase splitWordMatch)
        {
            List<WordMatchBase> wordMatchBases = new() { splitWordMatch };
            if (splitWordMatch is WordMatchSequence sequence)
            {
                wordMatchBases = sequence.parts;
            }

            // If any part's reading is not exactly one character, the input is returned untouched,
            // because the lookups below join readings piece by piece.
            if (wordMatchBases.Any(part => part.secondaryText.Length != 1))
            {
                return splitWordMatch;
            }

            int i = 0;
            List<WordMatchBase> result = new();
            while (i < wordMatchBases.Count)
            {
                List<WordMatchBase> one = wordMatchBases.GetRange(i, 1);
                var two = i + 1 >= wordMatchBases.Count ? Enumerable.Empty<WordMatchBase>() : wordMatchBases.GetRange(i, 2);
                var three = i + 2 >= wordMatchBases.Count ? Enumerable.Empty<WordMatchBase>() : wordMatchBases.GetRange(i, 3);
                var onePart = string.Join("", one.Select(p => p.secondaryText));
                var twoPart = string.Join("", two.Select(p => p.secondaryText));
                var threePart = string.Join("", three.Select(p => p.secondaryText));
                WordMatchBase matched = null;
                // The longest key wins. For readings "き", "ょ", "う", a key "きょう" consumes three
                // parts; otherwise "きょ" consumes two, then "き" one.
                if (database.HasWordMatch(threePart))
                {
                    matched = AttachOriginal(database.GetWordMatch(threePart).ExpandRef(), three);
                    i += 3;
                }
                else if (database.HasWordMatch(twoPart))
                {
                    matched = AttachOriginal(database.GetWordMatch(twoPart).ExpandRef(), two);
                    i += 2;
                }
                else if (database.HasWordMatch(onePart))
                {
                    matched = AttachOriginal(database.GetWordMatch(onePart).ExpandRef(), one);
                    i += 1;
                }
                else
                {
                    // A part with no database entry is kept as it was and the scan moves on by
                    // one.
                    matched = one[0];
                    i += 1;
                }

                if (matched != null)
                {
                    result.Add(matched);
                }
            }

            // The result collapses to a single part when only one is produced, and to
            // WordMatchEmpty.Default when none is produced.
            if (result.Count > 1)
            {
                return new WordMatchSequence(result);
            }
            else if (result.Count == 1)
            {
                return result[0];
            }
            else
            {
                return WordMatchEmpty.Default;
            }
        }

        internal static WordMatchBase AttachOriginal(WordMatchBase ori, IEnumerable<WordMatchBase> map)
        {
            // The method searches the consumed parts for one whose reading equals ori's primary
            // text. If found, ori is wrapped in a choice with that part's written form, so either
            // spelling matches.
            if (map.FirstOrDefault(c => c.secondaryText == ori.primaryText) is WordMatchBase found)
            {
                // A found part whose written text is a single hiragana or ー supplies no separate
                // written form, so ori is returned without a wrapper.
                if (found.primaryText.Length == 1 && IsHiraganaIncludeChoonpu(found.primaryText[0]))
                {
                    return ori;
                }

                if (found is WordMatchChoice foundChoice)
                {
                    return new WordMatchChoice(foundChoice.primaryPart, ori);
                }

                return new WordMatchChoice(found.primaryText, ori);
            }
            else if (ori is WordMatchChoice oriChoice)
            {
                return new WordMatchChoice(oriChoice.choices.Select(c => AttachOriginal(c, map)));
            }
            else if (ori is WordMatchSequence oriSeq)
            {
                return new WordMatchSequence(oriSeq.parts.Select(p => AttachOriginal(p, map)));
            }
            else if (ori is WordMatchRef oriRef)
            {
                return AttachOriginal(oriRef.reference, map);
            }

            return ori;
        }

        public WordMatchBase HiraganaToWordMatch(string hiraganaText)
        {
            int i = 0;
            List<WordMatchBase> result = new();
            StringBuilder clump = new StringBuilder();
            // The same greedy three, two, one lookup as ExpandWordMatch is run, but over raw
            // characters.
            while (i < hiraganaText.Length)
            {
                string one = hiraganaText[i].ToString();
                string two = i + 1 < hiraganaText.Length ? hiraganaText.Substring(i, 2) : "";
                string three = i + 2 < hiraganaText.Length ? hiraganaText.Substring(i, 3) : "";
                WordMatchBase matched = null;
                if (database.HasWordMatch(three))
                {
                    matched = database.GetWordMatch(three).ExpandRef();
                    i += 3;
                }
                else if (database.HasWordMatch(two))
                {
                    matched = database.GetWordMatch(two).ExpandRef();
                    i += 2;
                }
                else if (database.HasWordMatch(one))
                {
                    matched = database.GetWordMatch(one).ExpandRef();
                    i += 1;
                }
                else
                {
                    // Characters with no entry accumulate in clump, which is emitted as one simple
                    // part just before the next match and once more after the loop.
                    clump.Append(one);
                    i += 1;
                }

                if (matched != null)
                {
                    if (clump.Length > 0)
                    {
                        result.Add(new WordMatchSimple(clump.ToString()));
                    }
                    clump.Clear();
                    result.Add(matched);
                }
            }

            if (clump.Length > 0)
            {
                result.Add(new WordMatchSimple(clump.ToString()));
            }
            clump.Clear();

            if (result.Count > 1)
            {
                return new WordMatchSequence(result);
            }
            else if (result.Count == 1)
            {
                return result[0];
            }
            else
            {
                return WordMatchEmpty.Default;
            }
        }

        public WordMatchBase PossibleKatakanaToHiragana(string possibleKatakana)
        {
            List<WordMatchBase> result = new();
            StringBuilder clump = new StringBuilder();
            foreach (char c in possibleKatakana)
            {
                // Each katakana character other than ー becomes a choice between itself and the
                // tree built from its hiragana. Runs of other characters, ー included, stay
                // together as simple parts.
                if (IsKatakanaExcludeChoonpu(c))
                {
                    if (clump.Length > 0)
                    {
                        result.Add(new WordMatchSimple(clump.ToString()));
                    }
                    clump.Clear();
                    string converted = ConvertKatakanaToHiragana(c.ToString());
                    WordMatchBase word = HiraganaToWordMatch(converted);
                    result.Add(new WordMatchChoice(new List<WordMatchBase> { new WordMatchSimple(c.ToString()), word }));
                }
                else
                {
                    clump.Append(c);
                }
            }
            if (clump.Length > 0)
            {
                result.Add(new WordMatchSimple(clump.ToString()));
            }
            clump.Clear();

            if (result.Count > 1)
            {
                return new WordMatchSequence(result);
            }
            else if (result.Count == 1)
            {
                return result[0];
            }
            else
            {
                return WordMatchEmpty.Default;
            }
        }

        public static bool IsChoonpu(char c)
        {
            return c == 'ー';
        }

        public static bool IsHiragana(char c)
        {
            return '\u3040' <= c && c <= '\u309F';
        }

        public static bool IsHiraganaIncludeChoonpu(char c)
        {
            return IsHiragana(c) || IsChoonpu(c);
        }

        public static bool IsKatakana(char c)
        {
            // Only the kana with a hiragana counterpart (ァ..ヶ, the iteration marks ヽヾ) and the
            // long-vowel mark; the block's symbols such as the middle dot are left out.
            return '\u30A1' <= c && c <= '\u30F6' || '\u30FC' <= c && c <= '\u30FE';
        }

        public static bool IsKatakanaExcludeChoonpu(char c)
        {
            return IsKatakana(c) && !IsChoonpu(c);
        }

        public static bool IsKanji(char c)
        {
            // The character is accepted if it falls in the CJK Unified Ideographs block up to
            // U+9FCF, in Extension A, or in the Compatibility Ideographs block.
            return (c >= '\u4E00' && c <= '\u9FCF') || (c >= '㐀' && c <= '䶿') || (c >= '豈' && c <= '﫿');
        }

        public static bool ContainsKanji(string text)
        {
            return text.Any(IsKanji);
        }

        public static string GetReading(string feature)
        {
            // The eighth comma-separated field is returned; null comes back when there are fewer
            // than eight fields.
            string[] featureParts = feature.Split(',');
            if (featureParts.Length >= 8)
            {
                return featureParts[7];
            }
            return null;
        }

        public static string ConvertKatakanaToHiragana(string katakana)
        {
            char[] chars = katakana.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = ConvertKatakanaToHiragana(chars[i]);
            }
            return new string(chars);
        }

        public static char ConvertKatakanaToHiragana(char katakana)
        {
            if (IsKatakanaExcludeChoonpu(katakana))
            {
                // The katakana and hiragana blocks are 0x60 apart, so for example 'カ' (U+30AB)
                // maps to 'か' (U+304B).
                return (char)(katakana - 'ヤ' + 'や');
            }
            else
            {
                return katakana;
            }
        }
    }
}
