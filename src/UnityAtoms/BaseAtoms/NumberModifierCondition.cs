using UnityEngine;
using UnityEditor;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Checks condition on NumberModifier. Inherits from `AtomCondition&lt;NumberModifier&gt;`.
    /// </summary>
    /// <seealso cref="AtomCondition&lt;NumberModifier&gt;" />
    [EditorIcon("atom-icon-teal")]
    public abstract class NumberModifierCondition : AtomCondition<NumberModifier> { }
}
