/*
 * Logs each OnClick of the linked ClickInvokeEvent in an endless loop that Start launches without
 * awaiting.
 */
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;

public class AwaitEvent : MonoBehaviour
{
    private System.Threading.CancellationTokenSource cts = new CancellationTokenSource();
    public ClickInvokeEvent invokeEvent;
    private void Start()
    {
        StartAsync().Forget();
    }

    async UniTask StartAsync()
    {
        Debug.Log("start");
        while (true)
        {
            //다시 비동기 알림 대기
            await invokeEvent.OnClick.ToUniTask(cts.Token);
            Debug.Log("clicked");
        }
    }

    private void Update()
    {
        if(Input.GetMouseButtonDown(1))
        {
            // Cancelling ends the pending wait and with it the loop; the source is never renewed.
            cts.Cancel();
        }
    }
}
