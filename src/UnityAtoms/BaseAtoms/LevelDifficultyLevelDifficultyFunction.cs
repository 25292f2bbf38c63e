using UnityEngine;
using UnityEditor;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Implementation of type `Func&lt;LevelDifficulty, LevelDifficulty&gt;`. Inherits from `AtomFunction&lt;LevelDifficulty, LevelDifficulty&gt;`.
    /// </summary>
    /// <seealso cref="AtomFunction&lt;LevelDifficulty, LevelDifficulty&gt;" />
    [EditorIcon("atom-icon-sand")]
    public abstract class LevelDifficultyLevelDifficultyFunction : AtomFunction<LevelDifficulty, LevelDifficulty> { }
}
