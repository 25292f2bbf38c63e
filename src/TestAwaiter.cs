/*
 * Hooks a log callback onto a new UniTaskCompletionSource's awaiter, to run once that source
 * completes.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

public class TestAwaiter : MonoBehaviour
    
{
    void Start()
    {
        var source = new UniTaskCompletionSource();
        var awaiter = source.Task.GetAwaiter();
        awaiter.OnCompleted(() =>
        {
            Debug.Log("Complete");
        });

    }
}
