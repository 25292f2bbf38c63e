using UnityEngine;
using UnityEditor;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Performs an action to an item of type NumberModifier. Inherits from `AtomAction&lt;NumberModifier&gt;`.
    /// </summary>
    /// <seealso cref="AtomAction&lt;NumberModifier&gt;" />
    [EditorIcon("atom-icon-purple")]
    public abstract class NumberModifierAction : AtomAction<NumberModifier> { }
}
