/*
 * Declares IEvent payload structs for modifiers. Rat spawning, movement speed, burn time and tray
 * events carry a NumberModifierStruct, while the patience hiding and no bonus patience events
 * carry a bool Value.
 */
using RS.Util;

namespace ObdeVio.TCS.Events
{
    public struct ModifierSpawnRatEvent : IEvent
    {
        public NumberModifierStruct Modifier;
    }

    public struct ModifierHidePatienceEvent : IEvent
    {
        public bool Value;
    }

    public struct ModifierNoBonusPatienceEvent : IEvent
    {
        public bool Value;
    }

    public struct ModifierMovementSpeedEvent : IEvent
    {
        public NumberModifierStruct Modifier;
    }

    public struct ModifierBurnTimeEvent : IEvent
    {
        public NumberModifierStruct Modifier;
    }

    public struct ModifierTrayEvent : IEvent
    {
        public NumberModifierStruct Modifier;
    }
}
