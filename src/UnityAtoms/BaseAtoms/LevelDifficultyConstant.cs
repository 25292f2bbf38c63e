using UnityEngine;
using UnityEditor;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Allows for referencing of LevelDifficulty that doesn't change. Inherits from `AtomBaseVariable&lt;LevelDifficulty&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-teal")]
    [CreateAssetMenu(menuName = "Unity Atoms/Constants/LevelDifficulty", fileName = "LevelDifficultyConstant")]
    public sealed class LevelDifficultyConstant : AtomBaseVariable<LevelDifficulty> { }
}
