/*
 * Serializable reference that resolves a LevelDifficulty from whichever source the inherited
 * AtomReference selects, whether a plain value, constant, variable or instancer, and adds typed
 * equality.
 */
using System;
using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Reference of type `LevelDifficulty`. Inherits from `AtomReference&lt;LevelDifficulty, LevelDifficultyPair, LevelDifficultyConstant, LevelDifficultyVariable, LevelDifficultyEvent, LevelDifficultyPairEvent, LevelDifficultyLevelDifficultyFunction, LevelDifficultyVariableInstancer&gt;`.
    /// </summary>
    [Serializable]
    public sealed class LevelDifficultyReference : AtomReference<
        LevelDifficulty,
        LevelDifficultyPair,
        LevelDifficultyConstant,
        LevelDifficultyVariable,
        LevelDifficultyEvent,
        LevelDifficultyPairEvent,
        LevelDifficultyLevelDifficultyFunction,
        LevelDifficultyVariableInstancer>, IEquatable<LevelDifficultyReference>
    {
        public LevelDifficultyReference() : base() { }
        /// <summary>
        /// Hands the value to the base constructor, so the reference holds it directly instead of
        /// pointing at an asset.
        /// </summary>
        public LevelDifficultyReference(LevelDifficulty value) : base(value) { }
        public bool Equals(LevelDifficultyReference other) { return base.Equals(other); }
        /// <summary>
        /// Compares using LevelDifficulty's == operator, so equality means exactly whatever that
        /// operator defines for the type.
        /// </summary>
        protected override bool ValueEquals(LevelDifficulty other)
        {
            return Value == other;
        }
    }
}
