using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// None generic Atom Event of type `NumberModifier`. Inherits from `AtomEvent&lt;NumberModifier&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-cherry")]
    [CreateAssetMenu(menuName = "Unity Atoms/Events/NumberModifier", fileName = "NumberModifierEvent")]
    public sealed class NumberModifierEvent : AtomEvent<NumberModifier>
    {
    }
}
