using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// None generic Atom Event of type `LevelDifficulty`. Inherits from `AtomEvent&lt;LevelDifficulty&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-cherry")]
    [CreateAssetMenu(menuName = "Unity Atoms/Events/LevelDifficulty", fileName = "LevelDifficultyEvent")]
    public sealed class LevelDifficultyEvent : AtomEvent<LevelDifficulty>
    {
    }
}
