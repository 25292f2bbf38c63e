using System;
using UnityEngine.Events;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// None generic Unity Event of type `&lt;NumberModifier&gt;`. Inherits from `UnityEvent&lt;NumberModifier&gt;`.
    /// </summary>
    [Serializable]
    public sealed class NumberModifierUnityEvent : UnityEvent<NumberModifier> { }
}
