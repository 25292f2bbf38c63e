/*
 * Pairs a settable selection flag with a UnityEvent that takes a bool.
 */
using UnityEngine.Events;

public interface ISelectable
{
    bool isSelected
    {
        get;
        set;
    }

    UnityEvent<bool> OnSelectedChanged
    {
        get;
    }
}
