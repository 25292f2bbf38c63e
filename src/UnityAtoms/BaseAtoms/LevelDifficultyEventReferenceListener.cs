using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Listener for LevelDifficulty events.
    /// </summary>
    [EditorIcon("atom-icon-orange")]
    [AddComponentMenu("Unity Atoms/Listeners/LevelDifficulty Event Reference Listener")]
    public sealed class LevelDifficultyEventReferenceListener : AtomEventReferenceListener<
        LevelDifficulty,
        LevelDifficultyEvent,
        LevelDifficultyEventReference,
        LevelDifficultyUnityEvent>
    { }
}
