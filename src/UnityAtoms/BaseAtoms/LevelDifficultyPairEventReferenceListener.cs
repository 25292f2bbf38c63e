using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Listener for LevelDifficultyPair events.
    /// </summary>
    [EditorIcon("atom-icon-orange")]
    [AddComponentMenu("Unity Atoms/Listeners/LevelDifficultyPair Event Reference Listener")]
    public sealed class LevelDifficultyPairEventReferenceListener : AtomEventReferenceListener<
        LevelDifficultyPair,
        LevelDifficultyPairEvent,
        LevelDifficultyPairEventReference,
        LevelDifficultyPairUnityEvent>
    { }
}
