/// <summary>
/// Explicit values run from 1 to 5, so the default value zero names no member.
/// </summary>
public enum LevelDifficulty
{
    VeryEasy = 1,
    Easy = 2,
    Normal = 3,
    Hard = 4,
    VeryHard = 5
}
