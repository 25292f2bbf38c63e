using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Syncs a Variable Instancer of type LevelDifficulty to a Collection. Inherits from `SyncVariableInstancerToCollection&lt;LevelDifficulty, LevelDifficultyVariable, LevelDifficultyVariableInstancer&gt;`.
    /// </summary>
    [AddComponentMenu("Unity Atoms/Sync Variable Instancer to Collection/Sync LevelDifficulty Variable Instancer to Collection")]
    [EditorIcon("atom-icon-delicate")]
    public class SyncLevelDifficultyVariableInstancerToCollection : SyncVariableInstancerToCollection<
        LevelDifficulty,
        LevelDifficultyVariable,
        LevelDifficultyVariableInstancer>
    { }
}
