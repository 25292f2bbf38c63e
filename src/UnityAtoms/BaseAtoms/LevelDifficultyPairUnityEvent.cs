using System;
using UnityEngine.Events;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// None generic Unity Event of type `&lt;LevelDifficultyPair&gt;`. Inherits from `UnityEvent&lt;LevelDifficultyPair&gt;`.
    /// </summary>
    [Serializable]
    public sealed class LevelDifficultyPairUnityEvent : UnityEvent<LevelDifficultyPair> { }
}
