using System;
using UnityEngine.Events;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// None generic Unity Event of type `&lt;LevelDifficulty&gt;`. Inherits from `UnityEvent&lt;LevelDifficulty&gt;`.
    /// </summary>
    [Serializable]
    public sealed class LevelDifficultyUnityEvent : UnityEvent<LevelDifficulty> { }
}
