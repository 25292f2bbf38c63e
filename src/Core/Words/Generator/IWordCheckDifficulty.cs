/*
 * Declares a contract that scores a word match with an integer difficulty.
 */
namespace Core.Words.Generator
{
    public interface IWordCheckDifficulty
    {
        public int CheckDifficulty(WordMatch.WordMatchBase wordMatch);
    }
}
