using UnityEngine;
using UnityEditor;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Checks condition on LevelDifficulty. Inherits from `AtomCondition&lt;LevelDifficulty&gt;`.
    /// </summary>
    /// <seealso cref="AtomCondition&lt;LevelDifficulty&gt;" />
    [EditorIcon("atom-icon-teal")]
    public abstract class LevelDifficultyCondition : AtomCondition<LevelDifficulty> { }
}
