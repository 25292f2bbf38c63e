/*
 * Drives a set of enter/exit event pairs from the inherited `_state` index. Only the entry
 * matching that index gets its enter event, and every other entry gets its exit event.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class GenericState : UIState
{
    public List<EnterExitEvent> events = new List<EnterExitEvent>();
    public override int StateCount => events.Count;

    public override void RefreshUI()
    {
        // Out-of-range states select the nearest end of the list. For example, `_state` 5 with
        // three entries clamps to 2, so entry 2 enters while entries 0 and 1 exit.
        int clampedState = Mathf.Clamp(_state, 0, events.Count - 1);
        for (int i = 0; i < events.Count; i++)
        {
            if (i == clampedState)
            {
                events[i].EnterState?.Invoke();
            }
            else
            {
                events[i].ExitState?.Invoke();
            }
        }
    }

    [System.Serializable]
    public class EnterExitEvent
    {
        public UnityEvent EnterState = new UnityEvent();
        public UnityEvent ExitState = new UnityEvent();
    }
}
