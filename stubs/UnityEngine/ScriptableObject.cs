// Stand-in for UnityEngine.ScriptableObject: data objects made in code or loaded by Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> live = new List<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            live.Add(so);
            so.SendAwake();
            return so;
        }

        /// Creates the object without its Awake/OnEnable, for loaders that fill it first.
        internal static ScriptableObject CreateRaw(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            live.Add(so);
            return so;
        }

        internal void SendAwake()
        {
            EngineLoop.SendMessage(this, "Awake");
            EngineLoop.SendMessage(this, "OnEnable");
        }
    }
}
