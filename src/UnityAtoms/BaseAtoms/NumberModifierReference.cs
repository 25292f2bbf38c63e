/*
 * Serializable reference that resolves a NumberModifier from whichever source the inherited
 * AtomReference selects, whether a plain value, constant, variable or instancer, and adds typed
 * equality.
 */
using System;
using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Reference of type `NumberModifier`. Inherits from `AtomReference&lt;NumberModifier, NumberModifierPair, NumberModifierConstant, NumberModifierVariable, NumberModifierEvent, NumberModifierPairEvent, NumberModifierNumberModifierFunction, NumberModifierVariableInstancer&gt;`.
    /// </summary>
    [Serializable]
    public sealed class NumberModifierReference : AtomReference<
        NumberModifier,
        NumberModifierPair,
        NumberModifierConstant,
        NumberModifierVariable,
        NumberModifierEvent,
        NumberModifierPairEvent,
        NumberModifierNumberModifierFunction,
        NumberModifierVariableInstancer>, IEquatable<NumberModifierReference>
    {
        public NumberModifierReference() : base() { }
        public NumberModifierReference(NumberModifier value) : base(value) { }
        public bool Equals(NumberModifierReference other) { return base.Equals(other); }
        protected override bool ValueEquals(NumberModifier other)
        {
            // Two modifiers match only when both mul and add are equal: mul 2, add 1 against mul
            // 2, add 1 is equal, while against mul 2, add 0 it is not.
            return Value.mul == other.mul && Value.add == other.add;
        }
    }
}
