using System.Collections.Generic;
using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Value List of type `NumberModifier`. Inherits from `AtomValueList&lt;NumberModifier, NumberModifierEvent&gt;`.
    /// </summary>
    [EditorIcon("atom-icon-piglet")]
    [CreateAssetMenu(menuName = "Unity Atoms/Value Lists/NumberModifier", fileName = "NumberModifierValueList")]
    public sealed class NumberModifierValueList : AtomValueList<NumberModifier, NumberModifierEvent> { }
}
