using UnityEngine;
using UnityEditor;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Implementation of type `Func&lt;NumberModifier, NumberModifier&gt;`. Inherits from `AtomFunction&lt;NumberModifier, NumberModifier&gt;`.
    /// </summary>
    /// <seealso cref="AtomFunction&lt;NumberModifier, NumberModifier&gt;" />
    [EditorIcon("atom-icon-sand")]
    public abstract class NumberModifierNumberModifierFunction : AtomFunction<NumberModifier, NumberModifier> { }
}
