using UnityEngine;
using UnityEditor;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Action of type `SetLevelDifficultyVariableValue` implementing the abstract class `SetVariableValue&lt;LevelDifficulty, LevelDifficultyPair, LevelDifficultyVariable, LevelDifficultyConstant, LevelDifficultyReference, LevelDifficultyEvent, LevelDifficultyPairEvent, LevelDifficultyLevelDifficultyFunction, LevelDifficultyVariableInstancer&gt;`. Inherits from `SetVariableValue&lt;LevelDifficulty, LevelDifficultyPair, LevelDifficultyVariable, LevelDifficultyConstant, LevelDifficultyReference, LevelDifficultyEvent, LevelDifficultyPairEvent, LevelDifficultyLevelDifficultyFunction, LevelDifficultyVariableInstancer&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-purple")]
    [CreateAssetMenu( menuName = "Unity Atoms/Actions/Set Variable Value/LevelDifficulty", fileName = "SetLevelDifficultyVariableValue")]
    public sealed class SetLevelDifficultyVariableValue : SetVariableValue<
        LevelDifficulty,
        LevelDifficultyPair,
        LevelDifficultyVariable,
        LevelDifficultyConstant,
        LevelDifficultyReference,
        LevelDifficultyEvent,
        LevelDifficultyPairEvent,
        LevelDifficultyLevelDifficultyFunction,
        LevelDifficultyVariableInstancer>
    {}
}
