using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Mono instancer that implements `AtomEventInstancer&lt;NumberModifier, NumberModifierEvent&gt;`. Inherits from `AtomEventInstancer&lt;NumberModifier, NumberModifierEvent&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-sign-blue")]
    [AddComponentMenu("Unity Atoms/Event Instancers/NumberModifier Event Instancer")]
    public class NumberModifierEventInstancer : AtomEventInstancer<NumberModifier, NumberModifierEvent> { }
}
