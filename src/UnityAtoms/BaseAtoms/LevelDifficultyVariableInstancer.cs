using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Variable Instancer of type `LevelDifficulty`. Inherits from `AtomVariableInstancer&lt;LevelDifficultyVariable, LevelDifficultyPair, LevelDifficulty, LevelDifficultyEvent, LevelDifficultyPairEvent, LevelDifficultyLevelDifficultyFunction&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-hotpink")]
    [AddComponentMenu("Unity Atoms/Variable Instancers/LevelDifficulty Variable Instancer")]
    public class LevelDifficultyVariableInstancer : AtomVariableInstancer<
        LevelDifficultyVariable,
        LevelDifficultyPair,
        LevelDifficulty,
        LevelDifficultyEvent,
        LevelDifficultyPairEvent,
        LevelDifficultyLevelDifficultyFunction> { }
}
