using UnityEngine;
using UnityEditor;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Performs an action to an item of type NumberModifierPair. Inherits from `AtomAction&lt;NumberModifierPair&gt;`.
    /// </summary>
    /// <seealso cref="AtomAction&lt;NumberModifierPair&gt;" />
    [EditorIcon("atom-icon-purple")]
    public abstract class NumberModifierPairAction : AtomAction<NumberModifierPair> { }
}
