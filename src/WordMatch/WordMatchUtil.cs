/*
 * Builds WordMatch trees from lists and from a compact slashed notation, and splits text into
 * plain pieces and backtick-delimited word matches. The list helpers collapse empty lists to the
 * shared empty match and single lists to their only item. MaybeSequence also merges an all-literal
 * sequence into one literal. ParseMixedText converts each backtick span through
 * FromSlashedToWordMatch.
 */
using System.Collections.Generic;
using System.Linq;

namespace WordMatch {
    public static class WordMatchUtil {
        public static WordMatchBase MaybeChoice(this IEnumerable<WordMatchBase> list) {
            // The list is enumerated more than once, so a lazy source such as the Select below is
            // evaluated again on each pass.
            var count = list.Count();
            if (count == 0) {
                return WordMatchEmpty.Default;
            } else if (count == 1) {
                return list.First();
            } else {
                return new WordMatchChoice(list);
            }
        }

        public static WordMatchBase MaybeSequence(this IEnumerable<WordMatchBase> list) {
            var count = list.Count();
            if (count == 0) {
                return WordMatchEmpty.Default;
            } else if (count == 1) {
                return list.First();
            } else {
                // Example: literals "a", "b" and "c" become the single literal "abc". Any
                // non-literal item keeps the sequence.
                if (list.All(item => item is WordMatchSimple)) { // 合并text
                    var textSeq = list.Cast<WordMatchSimple>();
                    var combined = textSeq.Aggregate("", (a, b) => a + b.value);
                    return combined.ToWordMatchSimple();
                }
                return new WordMatchSequence(list);
            }
        }
        public static WordMatchSimple ToWordMatchSimple(this string text) {
            return new WordMatchSimple(text);
        }
        public static WordMatchBase FromSlashedToWordMatch(this string text) {
            var splitted = text.Split('/').ToList();
            if (splitted.Count == 0) {
                // 空
                return WordMatchEmpty.Default;

            } else if (splitted.Count == 1) {
                // Text without a slash becomes one literal.
                return (string.Join("", splitted[0])).ToWordMatchSimple();

            } else { // 起码2个，此时2部分组句
                // The part before the slash is split into single characters and the part after it
                // into comma-separated pieces; parts past a second slash are not read.
                var firstPart = splitted[0].Select(c => c.ToString()).ToList();
                var secondPart = splitted[1].Split(",").ToList();

                // When there are at least as many pieces as characters, the extra leading pieces
                // join into the first character's counterpart. Example: "ab/x,y,z" has diff 1 and
                // gives choice(a, xy) followed by choice(b, z).
                if (firstPart.Count <= secondPart.Count) {
                    int diff = secondPart.Count - firstPart.Count;
                    var seq = firstPart.Select<string, WordMatchBase>((first, index) => {
                        var second = secondPart[index + diff];
                        if (index == 0) {
                            second = string.Join("", secondPart.GetRange(0, diff + 1));
                        }
                        // Equal pairs stay literals, so "ab/a,b" collapses through MaybeSequence
                        // to the literal "ab".
                        if (first == second) {
                            return first.ToWordMatchSimple();
                        } else {
                            return new WordMatchChoice(new string[] { first, second });
                        }
                    });
                    return seq.MaybeSequence();
                } else {
                    // When there are more characters than pieces, the extra trailing characters
                    // join into the last piece's counterpart. Example: "abc/x,y" gives choice(a,
                    // x) followed by choice(bc, y).
                    int diff = firstPart.Count - secondPart.Count;
                    var seq = secondPart.Select<string, WordMatchBase>((second, index) => {
                        var first = firstPart[index];
                        if (index == secondPart.Count - 1) {
                            first = string.Join("", firstPart.GetRange(index, diff + 1));
                        }
                        if (first == second) {
                            return second.ToWordMatchSimple();
                        } else {
                            return new WordMatchChoice(new string[] { first, second });
                        }
                    });
                    return seq.MaybeSequence();
                }
            }
        }
        public static MixedTextGroup ParseMixedText(this string text) {
            var result = new MixedTextGroup();
            (var outputed, var words) = text.GetWordsSurroundedBy("`");
            string plainText = "";
            int offset = 0;
            foreach ((var match, int i, int length) in words) {
                var wordMatch = match.FromSlashedToWordMatch();
                plainText = outputed.Substring(offset, i - offset);
                // Empty gaps, such as two adjacent spans or a span at the start, add no plain
                // piece.
                if (!string.IsNullOrEmpty(plainText)) {
                    result.list.Add(new MixedTextSimple(plainText));
                }
                result.list.Add(new MixedTextWordMatch(match.FromSlashedToWordMatch()));
                offset = i + length;
            }
            // Adds the text after the last span, or the whole text when there are no spans.
            plainText = outputed.Substring(offset);
            if (!string.IsNullOrEmpty(plainText)) {
                result.list.Add(new MixedTextSimple(plainText));
            }
            return result;
        }
    }

    public abstract class MixedText {
    }
    public class MixedTextGroup : MixedText {
        public List<MixedText> list = new();
        public override string ToString() {
            // Rebuilds a display string in which each word match contributes its primary text.
            return string.Join("", list);
        }
    }
    /// <summary>
    /// 不含`的文字
    /// </summary>
    public class MixedTextSimple : MixedText {
        public string text = "";

        public MixedTextSimple(string text) {
            this.text = text;
        }

        public override string ToString() {
            return text;
        }
    }
    public class MixedTextWordMatch : MixedText {
        public WordMatchBase wordMatch = null;
        public MixedTextWordMatch(WordMatchBase wordMatch) {
            this.wordMatch = wordMatch;
        }
        public override string ToString() {
            // A null match or primary text renders as an empty string.
            return wordMatch?.primaryText ?? "";
        }
    }
}
