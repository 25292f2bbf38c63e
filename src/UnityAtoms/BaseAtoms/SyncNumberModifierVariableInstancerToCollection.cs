using UnityEngine;
using UnityAtoms;

namespace UnityAtoms.BaseAtoms
{
    /// <summary>
    /// Syncs a Variable Instancer of type NumberModifier to a Collection. Inherits from `SyncVariableInstancerToCollection&lt;NumberModifier, NumberModifierVariable, NumberModifierVariableInstancer&gt;`.
    /// </summary>
    [AddComponentMenu("Unity Atoms/Sync Variable Instancer to Collection/Sync NumberModifier Variable Instancer to Collection")]
    [EditorIcon("atom-icon-delicate")]
    public class SyncNumberModifierVariableInstancerToCollection : SyncVariableInstancerToCollection<
        NumberModifier,
        NumberModifierVariable,
        NumberModifierVariableInstancer>
    { }
}
