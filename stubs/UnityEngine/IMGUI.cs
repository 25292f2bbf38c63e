// Stand-in for Unity's immediate-mode GUI events (UnityEngine.Event): nothing is drawn, so OnGUI is never called.
namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8 }

    public sealed class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; internal set; }
        public bool capsLock { get; internal set; }
    }
}
