using UnityEngine;
using UnityEditor;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Performs an action to an item of type LevelDifficulty. Inherits from `AtomAction&lt;LevelDifficulty&gt;`.
    /// </summary>
    /// <seealso cref="AtomAction&lt;LevelDifficulty&gt;" />
    [EditorIcon("atom-icon-purple")]
    public abstract class LevelDifficultyAction : AtomAction<LevelDifficulty> { }
}
