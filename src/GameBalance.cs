using UnityAtoms.BaseAtoms;
using UnityEngine;

/// <summary>
/// Balance numbers of the restaurant. The chosen difficulty maps to -1 (very easy) .. 1 (very
/// hard), and a span modifier is scaled by it: a span of 1.25 gives 0.8 on very easy, 1 on normal
/// and 1.25 on very hard. The side quest modifiers of the running level are combined in.
/// </summary>
public class GameBalance : SingletonSO<GameBalance>
{
    public LevelDifficultyVariable difficulty;
    public NumberModifier timescaleSpan = new NumberModifier(1.25f);
    public NumberModifier ratSpawnRateSpan = new NumberModifier(1.25f);

    public int traySize = 4;
    public NumberModifierVariable traySizeMod;

    public float prepareDuration = 0.5f;
    public float walkSpeed = 5f;
    public int mousePenalty = 10;

    float difficultyScale => Mathf.Lerp(-1f, 1f, difficulty.Value.ToFloatZeroOne());

    public void SetDifficulty(int value)
    {
        difficulty.Value = (LevelDifficulty)value;
    }

    public float GetDifficulty(float value, NumberModifier span)
    {
        return span.Scale(difficultyScale).Apply(value);
    }

    /// <summary>
    /// Applied to the shift time that rat waves schedule on, so a multiplier above 1 brings rats
    /// sooner.
    /// </summary>
    public NumberModifier GetRatSpawnRateMod()
    {
        return ratSpawnRateSpan.Scale(difficultyScale).Combine(SingletonMB<SideQuestManager>.EI?.ratSpawnMod);
    }

    public int GetTraySize()
    {
        return traySizeMod.Value.Combine(SingletonMB<SideQuestManager>.EI?.trayMod).Apply(traySize);
    }

    public float GetPrepareDuration(NumberModifier mod)
    {
        return mod.Apply(prepareDuration);
    }

    public float GetWalkSpeed(NumberModifier mod)
    {
        return mod.Apply(walkSpeed);
    }
}
