/*
 * Rates difficulty by converting the match through the Japanese language helper, then counting the
 * non-space characters in the result's secondary text.
 */
using Language;

using System.Linq;

namespace Core.Words.Generator
{
    public class JapaneseCheckDifficulty : IWordCheckDifficulty
    {
        public int CheckDifficulty(WordMatch.WordMatchBase wordMatch)
        {
            string romaji = SingletonSO<JapaneseLanguage>.I.JapaneseHintedToWordMatch(wordMatch).secondaryText;
            return romaji.Count(c => c != ' ');
        }
    }
}
