using UnityEngine;

public class Singleton<T> : StaticInstance<T> where T : MonoBehaviour
{
    protected override void Awake()
    {
        if (Instance != null)
        {
            // Destroy is deferred to the end of the frame, so the duplicate returns before
            // base.Awake and Instance keeps pointing at the first one.
            Destroy(gameObject);
            return;
        }
        base.Awake();
    }
}
