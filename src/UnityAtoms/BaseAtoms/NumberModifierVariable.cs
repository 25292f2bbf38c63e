/*
 * Scriptable-object variable holding one NumberModifier; the inherited AtomVariable handles
 * storage and events, and this class only supplies the equality test.
 */
using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Variable of type `NumberModifier`. Inherits from `AtomVariable&lt;NumberModifier, NumberModifierPair, NumberModifierEvent, NumberModifierPairEvent, NumberModifierNumberModifierFunction&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-lush")]
    [CreateAssetMenu(menuName = "Unity Atoms/Variables/NumberModifier", fileName = "NumberModifierVariable")]
    public sealed class NumberModifierVariable : AtomVariable<
        NumberModifier,
        NumberModifierPair,
        NumberModifierEvent,
        NumberModifierPairEvent,
        NumberModifierNumberModifierFunction>
    {
        protected override bool ValueEquals(NumberModifier other)
        {
            // Only mul and add are compared, so setting mul 2, add 1 over mul 2, add 0 counts as a
            // change.
            return Value.mul == other.mul && Value.add == other.add;
        }
    }
}
