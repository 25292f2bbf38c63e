// Stand-in for Odin Inspector/Serializer (Sirenix): the serialized base classes and the OdinSerialize marker the engine's serializer reads.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedScriptableObject : ScriptableObject { }
    public abstract class SerializedMonoBehaviour : MonoBehaviour { }
}

namespace Sirenix.Utilities
{
    // The game only imports this namespace; Odin's extension helpers are not called.
    static class UtilitiesPlaceholder { }
}

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class OdinSerializeAttribute : Attribute { }
}
