using System;

namespace RS.Util
{
    /// <summary>
    /// A listener for one event type, kept by its owner so it can deregister the same instance.
    /// </summary>
    public class EventBinding<T> where T : IEvent
    {
        readonly Action<T> _onEvent;
        readonly Action _onEventNoArgs;

        public EventBinding(Action<T> onEvent)
        {
            _onEvent = onEvent;
        }

        public EventBinding(Action onEventNoArgs)
        {
            _onEventNoArgs = onEventNoArgs;
        }

        internal void Invoke(T @event)
        {
            _onEvent?.Invoke(@event);
            _onEventNoArgs?.Invoke();
        }
    }
}
