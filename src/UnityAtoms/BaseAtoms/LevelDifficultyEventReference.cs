using System;
using UnityEngine;
using UnityEngine.Events;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Event Reference of type `LevelDifficultyEventReference`. Inherits from `AtomEventReference&lt;LevelDifficulty, LevelDifficultyVariable, LevelDifficultyEvent, LevelDifficultyVariableInstancer, LevelDifficultyEventInstancer&gt;`.
    /// </summary>
    [Serializable]
    public sealed class LevelDifficultyEventReference : AtomEventReference<
        LevelDifficulty,
        LevelDifficultyVariable,
        LevelDifficultyEvent,
        LevelDifficultyVariableInstancer,
        LevelDifficultyEventInstancer>, IGetEvent { }
}
