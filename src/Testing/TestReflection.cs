/*
 * Test component plus console commands. Start finds a Transform by the path in find, relative to
 * relativeObject, and activates it. The "test." commands cover each return shape the console may
 * get (void, bool, UniTask, UniTask<bool>, async void and Task<bool>) and log before and after a
 * frame yield, so the log order shows whether ExecuteCommand waited for completion.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Scripting;
using IngameDebugConsole;

namespace Testing {
  public class TestReflection : MonoBehaviour {
    public string find;
    public Transform relativeObject;

    private void Start() {
      var objectAtPath = ComponentUtil.FindObject<Transform>(find, relativeObject);
      // When no object is found at the path, nothing is activated.
      objectAtPath?.gameObject.SetActive(true);
    }

    public async UniTask TestSync() {
      await UniTask.Yield();
      Debug.Log("sync");
    }

    public static async UniTask<object> ExecuteCommand(string command) {
      return await AsyncUtil.AwaitableWrapper(DebugLogConsole.ExecuteCommand(command));
    }

    [ConsoleMethod("test." + nameof(SyncVoid), "test." + nameof(SyncVoid)), Preserve]
    public static void SyncVoid() {
      Debug.Log("Sync Void");
    }

    [ConsoleMethod("test." + nameof(SyncValue), "test." + nameof(SyncValue)), Preserve]
    public static bool SyncValue() {
      Debug.Log("Sync Value");
      return true;
    }

    [ConsoleMethod("test." + nameof(AsyncVoid), "test." + nameof(AsyncVoid)), Preserve]
    public static async UniTask AsyncVoid() {
      Debug.Log("Async Void Start");
      await UniTask.Yield();
      Debug.Log("Async Void End");
    }

    [ConsoleMethod("test." + nameof(AsyncValue), "test." + nameof(AsyncValue)), Preserve]
    public static async UniTask<bool> AsyncValue() {
      Debug.Log("Async Value Start");
      await UniTask.Yield();
      Debug.Log("Async Value End");
      return true;
    }

    [ConsoleMethod("test." + nameof(AsyncTaskVoid), "test." + nameof(AsyncTaskVoid)), Preserve]
    public static async void AsyncTaskVoid() {
      Debug.Log("Async Task Void Start");
      await UniTask.Yield();
      Debug.Log("Async Task Void End");
    }

    [ConsoleMethod("test." + nameof(AsyncTaskValue), "test." + nameof(AsyncTaskValue)), Preserve]
    public static async System.Threading.Tasks.Task<bool> AsyncTaskValue() {
      Debug.Log("Async Task Value Start");
      await UniTask.Yield();
      Debug.Log("Async Task Value End");
      return true;
    }
  }
}
