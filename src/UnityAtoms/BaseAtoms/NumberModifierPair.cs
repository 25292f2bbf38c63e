/*
 * Serializable two-slot holder of NumberModifier values, serving as the pair type for the
 * NumberModifier atoms; the private fields are serialized and exposed through properties.
 */
using System;
using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// IPair of type `&lt;NumberModifier&gt;`. Inherits from `IPair&lt;NumberModifier&gt;`.
    /// </summary>
    [Serializable]
    public struct NumberModifierPair : IPair<NumberModifier>
    {
        [SerializeField]
        private NumberModifier _item1;

        [SerializeField]
        private NumberModifier _item2;

        public NumberModifier Item1 { get => _item1; set => _item1 = value; }
        public NumberModifier Item2 { get => _item2; set => _item2 = value; }

        /// <summary>
        /// Enables tuple syntax: var (a, b) = pair gives a = Item1 and b = Item2.
        /// </summary>
        public void Deconstruct(out NumberModifier item1, out NumberModifier item2) {
            item1 = Item1;
            item2 = Item2;
        }
    }
}
