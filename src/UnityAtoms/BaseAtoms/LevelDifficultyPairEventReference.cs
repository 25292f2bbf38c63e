using System;
using UnityEngine;
using UnityEngine.Events;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Event Reference of type `LevelDifficultyPairEventReference`. Inherits from `AtomEventReference&lt;LevelDifficultyPair, LevelDifficultyVariable, LevelDifficultyPairEvent, LevelDifficultyVariableInstancer, LevelDifficultyPairEventInstancer&gt;`.
    /// </summary>
    [Serializable]
    public sealed class LevelDifficultyPairEventReference : AtomEventReference<
        LevelDifficultyPair,
        LevelDifficultyVariable,
        LevelDifficultyPairEvent,
        LevelDifficultyVariableInstancer,
        LevelDifficultyPairEventInstancer>, IGetEvent { }
}
