/*
 * Rates difficulty as the total jamo count from TextUtil.toJamo, summed over each character of the
 * secondary text after spaces are removed.
 */
using UnityEngine;

namespace Core.Words.Generator
{
    public class KoreanCheckDifficulty : IWordCheckDifficulty
    {
        public int CheckDifficulty(WordMatch.WordMatchBase wordMatch)
        {
            string text = wordMatch.secondaryText;
            int diff = 0;
            text = text.Replace(" ", "");
            foreach (char c in text)
            {
                diff += TextUtil.toJamo(c).Length;
            }
            return diff;
        }
    }
}
