// Stand-in for UnityEngine.ISerializationCallbackReceiver: hooks a type declares around (de)serialization.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
