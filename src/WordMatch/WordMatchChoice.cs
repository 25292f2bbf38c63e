using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WordMatch
{
    /// <summary>
    /// Any one of the choices may be typed. The first choice is the display (primary text) and the
    /// second the reading (secondary text), so "X/abc" shows X over abc.
    /// </summary>
    public class WordMatchChoice : WordMatchBase
    {
        public List<WordMatchBase> choices;

        /// <summary>
        /// Choices may be given as strings (plain text), matches, or lists of either.
        /// </summary>
        public WordMatchChoice(params object[] choices)
        {
            this.choices = choices.SelectMany(Flatten).ToList();
        }

        static IEnumerable<WordMatchBase> Flatten(object choice) => choice switch
        {
            string text => new[] { text.ToWordMatchSimple() },
            WordMatchBase wordMatch => new[] { wordMatch },
            _ => ((IEnumerable)choice).Cast<object>().SelectMany(Flatten)
        };

        public WordMatchBase primaryPart => choices[0];
        public bool isSimple => choices.All(choice => choice is WordMatchSimple);
        public override string primaryText => primaryPart.primaryText;
        public override string secondaryText => choices[choices.Count > 1 ? 1 : 0].secondaryText;

        /// <summary>
        /// The best choice wins (Exact, then Partial, then Excess, then Nope; the first of equals).
        /// Typing another choice than the display leaves the display unmatched until the choice is
        /// typed through, and the secondary texts show the spelling that was typed.
        /// </summary>
        public override MatchResult match(string text, bool caseSensitive = true)
        {
            var best = new MatchResult { status = MatchResultStatus.Nope };
            int bestIndex = -1;
            for (int i = 0; i < choices.Count; i++)
            {
                var result = choices[i].match(text, caseSensitive);
                if (Rank(result.status) > Rank(best.status))
                {
                    best = result;
                    bestIndex = i;
                }
            }

            if (bestIndex < 0)
            {
                best.matchedPrimaryText = best.matchedSecondaryText = "";
                best.unmatchedPrimaryText = primaryText;
                best.unmatchedSecondaryText = secondaryText;
            }
            else if (bestIndex > 0)
            {
                bool typedThrough = best.status != MatchResultStatus.Partial;
                best.matchedPrimaryText = typedThrough ? primaryText : "";
                best.unmatchedPrimaryText = typedThrough ? best.unmatchedPrimaryText : primaryText;
            }
            else if (string.IsNullOrEmpty(text) && best.status == MatchResultStatus.Partial)
            {
                // Nothing typed: every choice ties and the display wins, but the reading still
                // shows this choice's reading.
                best.unmatchedSecondaryText = secondaryText;
            }
            return best;
        }

        /// <summary>
        /// Orders statuses from worst to best: Nope, Excess, Partial, Exact.
        /// </summary>
        internal static int Rank(MatchResultStatus status) => status switch
        {
            MatchResultStatus.Exact => 3,
            MatchResultStatus.Partial => 2,
            MatchResultStatus.Excess => 1,
            _ => 0
        };

        public override IEnumerable<string> GetAllPermutations()
        {
            return choices.SelectMany(choice => choice.GetAllPermutations());
        }

        /// <summary>
        /// A space that must be typed but shows nothing in the display.
        /// </summary>
        public static readonly WordMatchChoice UnskippableSpace = new(WordMatchNever.Default, WordMatchSimple.Space);
    }
}
