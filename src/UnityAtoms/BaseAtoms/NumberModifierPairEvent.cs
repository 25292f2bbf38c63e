using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// None generic Atom Event of type `NumberModifierPair`. Inherits from `AtomEvent&lt;NumberModifierPair&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-cherry")]
    [CreateAssetMenu(menuName = "Unity Atoms/Events/NumberModifierPair", fileName = "NumberModifierPairEvent")]
    public sealed class NumberModifierPairEvent : AtomEvent<NumberModifierPair>
    {
    }
}
