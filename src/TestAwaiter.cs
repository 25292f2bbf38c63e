using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Registers a completion callback on a source that is never completed, so "Complete" never logs.
/// </summary>
public class TestAwaiter : MonoBehaviour
    
{
    void Start()
    {
        var task = new UniTaskCompletionSource();
        var t = task.Task;
        var awaiter = t.GetAwaiter();
        awaiter.OnCompleted(() =>
        {
            Debug.Log("Complete");
        });

    }
}
