using UnityEngine;

public class Singleton<T> : StaticInstance<T> where T : MonoBehaviour
{
    protected override void Awake()
    {
        if (Instance != null)
        {
            // Destroy is deferred to the end of the frame, and base.Awake still runs, so Instance
            // ends up pointing at the duplicate.
            Destroy(gameObject);
        }
        base.Awake();
    }
}
