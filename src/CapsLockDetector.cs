/*
 * Tracks the keyboard's caps-lock state and raises OnCapsLockChange whenever it changes. Each
 * frame it polls the Windows user32 key state, and it also reads the flag carried by GUI input
 * events. Both paths go through SetCapsLock, which fires only on a real change.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Events;

public class CapsLockDetector : SingletonMB<CapsLockDetector>
{
    [DllImport("user32.dll")]
    static extern short GetKeyState(int keyCode);

    public bool CapsLock { get; private set; }
    public UnityEvent<bool> OnCapsLockChange = new();

    private void OnEnable()
    {
        // The state is forced here so listeners get the current value when the component is
        // enabled, even if it has not changed.
        CheckCapslock(true);
    }

    void Update()
    {
        CheckCapslock();
    }

    private void CheckCapslock(bool force = false)
    {
        // Any set bit in the returned 16-bit key state counts as on.
        var currentCapsLock = (GetKeyState(0x14) & 0xffff) != 0;
        SetCapsLock(currentCapsLock, force);
    }

    void OnGUI()
    {
        var e = Event.current;
        // Only input-type events are used; layout and repaint events are ignored.
        if (e.type == EventType.Layout || e.type == EventType.Repaint) return;
        SetCapsLock(e.capsLock);
    }

    void SetCapsLock(bool currentCapsLock, bool force = false)
    {
        if (!force && CapsLock == currentCapsLock) return;
        CapsLock = currentCapsLock;
        OnCapsLockChange.Invoke(CapsLock);
    }
}
