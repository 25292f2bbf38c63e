/*
 * Rates a word's difficulty as the number of non-space characters in its secondary text.
 */
using System.Linq;

using UnityEngine;

namespace Core.Words.Generator
{
    public class DefaultCheckDifficulty : IWordCheckDifficulty
    {
        public int CheckDifficulty(WordMatch.WordMatchBase wordMatch)
        {
            return wordMatch.secondaryText.Count(c => c != ' ');
        }
    }
}
