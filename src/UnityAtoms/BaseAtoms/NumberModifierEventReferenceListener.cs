using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Listener for NumberModifier events.
    /// </summary>
    [EditorIcon("atom-icon-orange")]
    [AddComponentMenu("Unity Atoms/Listeners/NumberModifier Event Reference Listener")]
    public sealed class NumberModifierEventReferenceListener : AtomEventReferenceListener<
        NumberModifier,
        NumberModifierEvent,
        NumberModifierEventReference,
        NumberModifierUnityEvent>
    { }
}
