using System;
using UnityEngine.Events;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// None generic Unity Event of type `&lt;NumberModifierPair&gt;`. Inherits from `UnityEvent&lt;NumberModifierPair&gt;`.
    /// </summary>
    [Serializable]
    public sealed class NumberModifierPairUnityEvent : UnityEvent<NumberModifierPair> { }
}
