using UnityEngine;
using UnityEditor;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Action of type `SetNumberModifierVariableValue` implementing the abstract class `SetVariableValue&lt;NumberModifier, NumberModifierPair, NumberModifierVariable, NumberModifierConstant, NumberModifierReference, NumberModifierEvent, NumberModifierPairEvent, NumberModifierNumberModifierFunction, NumberModifierVariableInstancer&gt;`. Inherits from `SetVariableValue&lt;NumberModifier, NumberModifierPair, NumberModifierVariable, NumberModifierConstant, NumberModifierReference, NumberModifierEvent, NumberModifierPairEvent, NumberModifierNumberModifierFunction, NumberModifierVariableInstancer&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-purple")]
    [CreateAssetMenu( menuName = "Unity Atoms/Actions/Set Variable Value/NumberModifier", fileName = "SetNumberModifierVariableValue")]
    public sealed class SetNumberModifierVariableValue : SetVariableValue<
        NumberModifier,
        NumberModifierPair,
        NumberModifierVariable,
        NumberModifierConstant,
        NumberModifierReference,
        NumberModifierEvent,
        NumberModifierPairEvent,
        NumberModifierNumberModifierFunction,
        NumberModifierVariableInstancer>
    {}
}
