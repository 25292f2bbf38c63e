using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// None generic Atom Event of type `LevelDifficultyPair`. Inherits from `AtomEvent&lt;LevelDifficultyPair&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-cherry")]
    [CreateAssetMenu(menuName = "Unity Atoms/Events/LevelDifficultyPair", fileName = "LevelDifficultyPairEvent")]
    public sealed class LevelDifficultyPairEvent : AtomEvent<LevelDifficultyPair>
    {
    }
}
