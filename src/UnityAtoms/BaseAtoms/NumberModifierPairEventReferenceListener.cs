using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Listener for NumberModifierPair events.
    /// </summary>
    [EditorIcon("atom-icon-orange")]
    [AddComponentMenu("Unity Atoms/Listeners/NumberModifierPair Event Reference Listener")]
    public sealed class NumberModifierPairEventReferenceListener : AtomEventReferenceListener<
        NumberModifierPair,
        NumberModifierPairEvent,
        NumberModifierPairEventReference,
        NumberModifierPairUnityEvent>
    { }
}
