using System.Collections.Generic;
using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Value List of type `LevelDifficulty`. Inherits from `AtomValueList&lt;LevelDifficulty, LevelDifficultyEvent&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-piglet")]
    [CreateAssetMenu(menuName = "Unity Atoms/Value Lists/LevelDifficulty", fileName = "LevelDifficultyValueList")]
    public sealed class LevelDifficultyValueList : AtomValueList<LevelDifficulty, LevelDifficultyEvent> { }
}
