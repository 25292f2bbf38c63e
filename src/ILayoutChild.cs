/*
 * Exposes a settable Action callback, OnChange, which may hold null.
 */
using System;

public interface ILayoutChild
{
    Action OnChange
    {
        get;
        set;
    }
}
