using UnityEngine;
using UnityEditor;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Allows for referencing of NumberModifier that doesn't change. Inherits from `AtomBaseVariable&lt;NumberModifier&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-teal")]
    [CreateAssetMenu(menuName = "Unity Atoms/Constants/NumberModifier", fileName = "NumberModifierConstant")]
    public sealed class NumberModifierConstant : AtomBaseVariable<NumberModifier> { }
}
