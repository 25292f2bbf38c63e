using System.Collections.Generic;
using System.Linq;

namespace WordMatch
{
    /// <summary>
    /// The parts are typed one after another; primary and secondary texts join the parts' texts.
    /// </summary>
    public class WordMatchSequence : WordMatchBase
    {
        public List<WordMatchBase> parts;

        public WordMatchSequence(IEnumerable<WordMatchBase> parts)
        {
            this.parts = parts.ToList();
        }

        public override string primaryText => string.Concat(parts.Select(part => part.primaryText));
        public override string secondaryText => string.Concat(parts.Select(part => part.secondaryText));

        public override MatchResult match(string text, bool caseSensitive = true)
        {
            return MatchFrom(0, text, caseSensitive);
        }

        /// <summary>
        /// Tries every way to split the text over the parts from index on, since a part's spellings
        /// can differ in length ("n" or "nn"), and keeps the best status (as WordMatchChoice ranks
        /// them): the text ends inside a part (Partial), right after the last part (Exact) or goes
        /// beyond it (Excess).
        /// </summary>
        MatchResult MatchFrom(int index, string text, bool caseSensitive)
        {
            if (index == parts.Count)
            {
                return new MatchResult
                {
                    status = text.Length == 0 ? MatchResultStatus.Exact : MatchResultStatus.Excess,
                    matchedPrimaryText = "",
                    unmatchedPrimaryText = text,
                    matchedSecondaryText = "",
                    unmatchedSecondaryText = text
                };
            }

            var best = parts[index].match(text, caseSensitive);
            if (best.status == MatchResultStatus.Partial)
            {
                best.unmatchedPrimaryText += RestText(index + 1, true);
                best.unmatchedSecondaryText += RestText(index + 1, false);
            }
            else
            {
                best = new MatchResult
                {
                    status = MatchResultStatus.Nope,
                    matchedPrimaryText = "",
                    unmatchedPrimaryText = RestText(index, true),
                    matchedSecondaryText = "",
                    unmatchedSecondaryText = RestText(index, false)
                };
            }

            for (int length = 0; length <= text.Length; length++)
            {
                var head = parts[index].match(text.Substring(0, length), caseSensitive);
                if (head.status != MatchResultStatus.Exact) continue;
                var tail = MatchFrom(index + 1, text.Substring(length), caseSensitive);
                if (WordMatchChoice.Rank(tail.status) > WordMatchChoice.Rank(best.status))
                {
                    tail.matchedPrimaryText = head.matchedPrimaryText + tail.matchedPrimaryText;
                    tail.matchedSecondaryText = head.matchedSecondaryText + tail.matchedSecondaryText;
                    best = tail;
                }
            }
            return best;
        }

        string RestText(int index, bool primary)
        {
            return string.Concat(parts.Skip(index).Select(part => primary ? part.primaryText : part.secondaryText));
        }

        public override IEnumerable<string> GetAllPermutations()
        {
            return parts.Aggregate(Enumerable.Repeat("", 1),
                (heads, part) => heads.SelectMany(head => part.GetAllPermutations().Select(tail => head + tail)));
        }
    }
}
