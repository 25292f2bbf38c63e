using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;


/// <summary>
/// ScriptableObject singleton.
/// Just inherit the class; the asset is loaded from Resources by the type's name.
/// </summary>
public abstract class SingletonSO<T> : SerializedScriptableObject where T : SerializedScriptableObject
{
    static T _instance;
    public static T I
    {
        get
        {
            // Unity's == also treats a destroyed asset as null, so the asset is loaded again.
            if (_instance == null)
            {
                // A failed load leaves this null, so each later access retries and warns again.
                _instance = LoadOrCreateInstance<T>();
            }
            return _instance;
        }
    }
    public static TInstance LoadOrCreateInstance<TInstance>() where TInstance : SerializedScriptableObject
    {
        // The asset must sit directly under a Resources folder, named exactly like the type.
        TInstance instance = Resources.Load(typeof(TInstance).Name) as TInstance;
        if (instance == null)
        {
            Debug.LogWarning("Singleton " + typeof(TInstance).Name + " not found");
        }
        return instance;
    }
}
