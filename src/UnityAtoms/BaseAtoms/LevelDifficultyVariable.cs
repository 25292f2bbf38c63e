/*
 * Scriptable-object variable holding one LevelDifficulty; the inherited AtomVariable handles
 * storage and events, and this class only supplies the equality test.
 */
using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Variable of type `LevelDifficulty`. Inherits from `AtomVariable&lt;LevelDifficulty, LevelDifficultyPair, LevelDifficultyEvent, LevelDifficultyPairEvent, LevelDifficultyLevelDifficultyFunction&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-lush")]
    [CreateAssetMenu(menuName = "Unity Atoms/Variables/LevelDifficulty", fileName = "LevelDifficultyVariable")]
    public sealed class LevelDifficultyVariable : AtomVariable<
        LevelDifficulty,
        LevelDifficultyPair,
        LevelDifficultyEvent,
        LevelDifficultyPairEvent,
        LevelDifficultyLevelDifficultyFunction>
    {
        /// <summary>
        /// The base class uses this result to decide whether a newly set value counts as a change
        /// from the current one.
        /// </summary>
        protected override bool ValueEquals(LevelDifficulty other)
        {
            return Value == other;
        }
    }
}
