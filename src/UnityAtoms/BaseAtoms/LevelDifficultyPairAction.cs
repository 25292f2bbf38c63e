using UnityEngine;
using UnityEditor;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Performs an action to an item of type LevelDifficultyPair. Inherits from `AtomAction&lt;LevelDifficultyPair&gt;`.
    /// </summary>
    /// <seealso cref="AtomAction&lt;LevelDifficultyPair&gt;" />
    [EditorIcon("atom-icon-purple")]
    public abstract class LevelDifficultyPairAction : AtomAction<LevelDifficultyPair> { }
}
