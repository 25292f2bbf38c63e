using System.Collections.Generic;
using System.Linq;

namespace RS.Util
{
    /// <summary>
    /// One static bus per event type. Raise calls every binding registered at that moment, so a
    /// binding may deregister itself from inside its handler.
    /// </summary>
    public static class EventBus<T> where T : IEvent
    {
        static readonly HashSet<EventBinding<T>> _bindings = new();

        public static void Register(EventBinding<T> binding)
        {
            _bindings.Add(binding);
        }

        public static void Deregister(EventBinding<T> binding)
        {
            _bindings.Remove(binding);
        }

        public static void Raise(T @event)
        {
            foreach (var binding in _bindings.ToArray())
                binding.Invoke(@event);
        }
    }
}
