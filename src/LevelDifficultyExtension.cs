/*
 * Extension helpers that map a LevelDifficulty to its localized name from GlobalRef, to a
 * zero-based index, and to a fraction.
 */
using I2.Loc;

public static class LevelDifficultyExtension
{
    public static LocalizedString ToLocalizedString(this LevelDifficulty levelDifficulty)
    {
        // Any value outside the five listed cases yields the default LocalizedString.
        return levelDifficulty switch
        {
            LevelDifficulty.VeryEasy => SingletonSO<GlobalRef>.I.difficultyStringVeryEasy,
            LevelDifficulty.Easy => SingletonSO<GlobalRef>.I.difficultyStringEasy,
            LevelDifficulty.Normal => SingletonSO<GlobalRef>.I.difficultyStringNormal,
            LevelDifficulty.Hard => SingletonSO<GlobalRef>.I.difficultyStringHard,
            LevelDifficulty.VeryHard => SingletonSO<GlobalRef>.I.difficultyStringVeryHard,
            _ => default
        };
    }

    public static int ToZeroBased(this LevelDifficulty levelDifficulty)
    {
        // Subtracts one from the enum's underlying value.
        return (int)levelDifficulty - 1;
    }
    
    public static float ToFloatZeroOne(this LevelDifficulty levelDifficulty)
    {
        // Divides the zero-based index by 4. Example: an underlying value of 3 gives 2 / 4 = 0.5.
        return levelDifficulty.ToZeroBased() / 4f;
    }
}
