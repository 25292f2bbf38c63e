using I2.Loc;
using MB_Scripts;
using MoreMountains.Tools;
using UnityAtoms;
using UnityAtoms.BaseAtoms;
using UnityEngine;

public class ToggleOptionUI : MonoBehaviour
{
    public BoolVariable variable;
    public TextWithWordObject triggerText;
    public SpriteState spriteIcon;

    private void Awake()
    {
        triggerText.OnTriggered.AddListener(OnTextTriggered);
        // Registered in Awake and removed in OnDestroy, so the listener stays on the shared variable
        // for this object's lifetime.
        variable.Changed.Register(OnVariableChanged);
        // Syncs the icon with the stored value at once, since Changed only fires on later changes.
        OnVariableChanged(variable.Value);
    }

    private void OnDestroy()
    {
        variable.Changed.Unregister(OnVariableChanged);
    }

    void OnVariableChanged(bool value)
    {
        // State 1 means on, state 0 means off.
        spriteIcon.State = value ? 1 : 0;
    }

    void OnTextTriggered(int index)
    {
        variable.Value = !variable.Value;
    }
    
}
