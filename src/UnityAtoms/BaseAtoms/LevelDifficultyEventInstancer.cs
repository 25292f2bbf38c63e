using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Mono instancer that implements `AtomEventInstancer&lt;LevelDifficulty, LevelDifficultyEvent&gt;`. Inherits from `AtomEventInstancer&lt;LevelDifficulty, LevelDifficultyEvent&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-sign-blue")]
    [AddComponentMenu("Unity Atoms/Event Instancers/LevelDifficulty Event Instancer")]
    public class LevelDifficultyEventInstancer : AtomEventInstancer<LevelDifficulty, LevelDifficultyEvent> { }
}
