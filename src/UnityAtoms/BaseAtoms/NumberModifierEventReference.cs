using System;
using UnityEngine;
using UnityEngine.Events;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Event Reference of type `NumberModifierEventReference`. Inherits from `AtomEventReference&lt;NumberModifier, NumberModifierVariable, NumberModifierEvent, NumberModifierVariableInstancer, NumberModifierEventInstancer&gt;`.
    /// </summary>
    [Serializable]
    public sealed class NumberModifierEventReference : AtomEventReference<
        NumberModifier,
        NumberModifierVariable,
        NumberModifierEvent,
        NumberModifierVariableInstancer,
        NumberModifierEventInstancer>, IGetEvent { }
}
