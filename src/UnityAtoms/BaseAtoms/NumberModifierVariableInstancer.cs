using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Variable Instancer of type `NumberModifier`. Inherits from `AtomVariableInstancer&lt;NumberModifierVariable, NumberModifierPair, NumberModifier, NumberModifierEvent, NumberModifierPairEvent, NumberModifierNumberModifierFunction&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-hotpink")]
    [AddComponentMenu("Unity Atoms/Variable Instancers/NumberModifier Variable Instancer")]
    public class NumberModifierVariableInstancer : AtomVariableInstancer<
        NumberModifierVariable,
        NumberModifierPair,
        NumberModifier,
        NumberModifierEvent,
        NumberModifierPairEvent,
        NumberModifierNumberModifierFunction> { }
}
