using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Mono instancer that implements `AtomEventInstancer&lt;NumberModifierPair, NumberModifierPairEvent&gt;`. Inherits from `AtomEventInstancer&lt;NumberModifierPair, NumberModifierPairEvent&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-sign-blue")]
    [AddComponentMenu("Unity Atoms/Event Instancers/NumberModifierPair Event Instancer")]
    public class NumberModifierPairEventInstancer : AtomEventInstancer<NumberModifierPair, NumberModifierPairEvent> { }
}
