/*
 * Serializable two-slot holder of LevelDifficulty values, serving as the pair type for the
 * LevelDifficulty atoms; the private fields are serialized and exposed through properties.
 */
using System;
using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// IPair of type `&lt;LevelDifficulty&gt;`. Inherits from `IPair&lt;LevelDifficulty&gt;`.
    /// </summary>
    [Serializable]
    public struct LevelDifficultyPair : IPair<LevelDifficulty>
    {
        [SerializeField]
        private LevelDifficulty _item1;

        [SerializeField]
        private LevelDifficulty _item2;

        public LevelDifficulty Item1 { get => _item1; set => _item1 = value; }
        public LevelDifficulty Item2 { get => _item2; set => _item2 = value; }

        /// <summary>
        /// Enables tuple syntax: var (a, b) = pair gives a = Item1 and b = Item2.
        /// </summary>
        public void Deconstruct(out LevelDifficulty item1, out LevelDifficulty item2) {
            item1 = Item1;
            item2 = Item2;
        }
    }
}
