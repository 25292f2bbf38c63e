using System;
using UnityEngine;
using UnityEngine.Events;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Event Reference of type `NumberModifierPairEventReference`. Inherits from `AtomEventReference&lt;NumberModifierPair, NumberModifierVariable, NumberModifierPairEvent, NumberModifierVariableInstancer, NumberModifierPairEventInstancer&gt;`.
    /// </summary>
    [Serializable]
    public sealed class NumberModifierPairEventReference : AtomEventReference<
        NumberModifierPair,
        NumberModifierVariable,
        NumberModifierPairEvent,
        NumberModifierVariableInstancer,
        NumberModifierPairEventInstancer>, IGetEvent { }
}
