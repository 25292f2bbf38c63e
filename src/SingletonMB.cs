using UnityEngine;

/// <summary>
/// MonoBehaviour singleton. I finds the instance (inactive ones too) or creates one on a new
/// object; EI only returns an instance that already exists. A second instance destroys its object
/// in Awake, so the first one stays.
/// </summary>
public class SingletonMB<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;

    /// <summary>
    /// A scene singleton (SingletonSceneMB) is only found, so I is null outside its scene; none is
    /// created while the game quits either.
    /// </summary>
    public static T I
    {
        get
        {
            if (EI == null && !QuitUtil.isDestroying && !typeof(SingletonSceneMB<T>).IsAssignableFrom(typeof(T)))
            {
                _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return EI;
        }
    }

    public static T EI
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>(true);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Persistent instances survive scene loads.
    /// </summary>
    public virtual bool IsPersistent => true;

    private void Awake()
    {
        if (EI != this)
        {
            Destroy(gameObject);
            return;
        }
        if (IsPersistent)
        {
            DontDestroyOnLoad(gameObject);
        }
        SingletonAwakened();
    }

    private void Start()
    {
        if (_instance == this)
        {
            SingletonStarted();
        }
    }

    /// <summary>
    /// A duplicate destroyed in Awake was never set up, so it has nothing to start or undo.
    /// </summary>
    private void OnDestroy()
    {
        if (_instance == this)
        {
            SingletonDestroyed();
        }
    }

    protected virtual void SingletonAwakened()
    {
    }

    protected virtual void SingletonStarted()
    {
    }

    protected virtual void SingletonDestroyed()
    {
    }
}
