using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Mono instancer that implements `AtomEventInstancer&lt;LevelDifficultyPair, LevelDifficultyPairEvent&gt;`. Inherits from `AtomEventInstancer&lt;LevelDifficultyPair, LevelDifficultyPairEvent&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-sign-blue")]
    [AddComponentMenu("Unity Atoms/Event Instancers/LevelDifficultyPair Event Instancer")]
    public class LevelDifficultyPairEventInstancer : AtomEventInstancer<LevelDifficultyPair, LevelDifficultyPairEvent> { }
}
