// Stand-in for UnityEngine.JsonUtility: JSON of an object's serialized fields.
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, Resources.Settings);
    }
}
