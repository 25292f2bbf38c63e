/*
 * Exposes gameplay actions as named commands of the in-game debug console, so scripted sequences
 * can run them by string through ExecuteCommand. A sprite parser registered at load lets commands
 * take sprite names as arguments, resolved through the global sprite library. Async commands
 * return UniTask, so a caller awaiting ExecuteCommand can wait on delays, player input and item
 * jumps. Spawning resolves a name to a prefab first and falls back to a sprite, then places the
 * object in game coordinates before converting back to world space.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Scripting;
using IngameDebugConsole;

namespace Command {
  public static class GameplayCommand {
    /// <summary>
    /// Runs one command string through the console and awaits the console's return value as wrapped
    /// by AsyncUtil.AwaitableWrapper.
    /// </summary>
    public static async UniTask<object> ExecuteCommand(string command) {
      return await AsyncUtil.AwaitableWrapper(DebugLogConsole.ExecuteCommand(command));
    }

    /// <summary>
    /// Method to identify custom parameter type. If we want to use custom type in console (Debug.Log)
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void RegisterParseFunction() {
      // Runs once when the game loads because of the attribute; without this registration the
      // console couldn't turn a text argument into a Sprite for commands such as JumpItem.
      DebugLogConsole.AddCustomParameterType(typeof(Sprite), GetSprite);
    }

    /// <summary>
    /// The literal "null" yields a null sprite, and any other text goes to the sprite library; it
    /// always returns true, so the console accepts every sprite argument, including names the
    /// library doesn't resolve.
    /// </summary>
    public static bool GetSprite(string input, out object output) {
      output = input == "null" ? null : SingletonSO<GlobalRef>.I.spriteLibrary.GetSprite(input);
      return true;
    }

    [ConsoleMethod(nameof(Print), "Print Debug Text"), Preserve]
    public static void Print(string text) {
      Debug.Log(text);
    }

    [ConsoleMethod(nameof(Wait), "Wait 1 Seconds"), Preserve]
    public static async UniTask Wait() {
      await Wait(1);
    }

    [ConsoleMethod(nameof(Wait), "Wait x Seconds"), Preserve]
    public static async UniTask Wait(float seconds) {
      // ignoreTimeScale false counts scaled time: at Time.timeScale 0.5, Wait 1 lasts about two
      // real seconds, and at timeScale 0 it doesn't finish until time resumes.
      await UniTask.Delay(TimeSpan.FromSeconds(seconds), ignoreTimeScale: false);
    }

    [ConsoleMethod(nameof(WaitInput), "Wait Player Input"), Preserve]
    public static async UniTask WaitInput() {
      await SingletonMB<StoryManager>.I.WaitInput();
    }

    [ConsoleMethod(nameof(Enable), "Enable GameObject"), Preserve]
    public static void Enable(GameObject gameObject) {
      // A null argument is skipped instead of throwing; Disable follows the same rule.
      gameObject?.SetActive(true);
    }

    [ConsoleMethod(nameof(Disable), "Disable GameObject"), Preserve]
    public static void Disable(GameObject gameObject) {
      gameObject?.SetActive(false);
    }

    [ConsoleMethod(nameof(SetBool), "Set Bool"), Preserve]
    public static void SetBool(SceneStateBool sceneState, bool state) {
      sceneState.SetState(state);
    }

    [ConsoleMethod(nameof(SetInt), "Set Int"), Preserve]
    public static void SetInt(SceneStateInt sceneState, int state) {
      sceneState.SetState(state);
    }

    [ConsoleMethod(nameof(SetString), "Set String"), Preserve]
    public static void SetString(SceneStateString sceneState, string state) {
      sceneState.SetState(state);
    }

    [ConsoleMethod(nameof(Attach), "Attach child to parent"), Preserve]
    public static void Attach(Transform child, Transform parent) {
      // Assigning Transform.parent keeps the child's world position, rotation and scale; only its
      // local values change.
      child.parent = parent;
    }

    [ConsoleMethod(nameof(Detach), "Attach child to parent"), Preserve]
    public static void Detach(Transform child) {
      // Moves the object to the scene root, again preserving its world pose.
      child.parent = null;
    }

    [ConsoleMethod(nameof(OccupySeat), "Mark Seat as occupied, so it couldn't be used in gameplay"), Preserve]
    public static void OccupySeat(Seat seat) {
      seat.available = false;
    }

    [ConsoleMethod(nameof(UnoccupySeat), "Mark Seat as unoccupied, so it could be used in gameplay"), Preserve]
    public static void UnoccupySeat(Seat seat) {
      seat.available = true;
    }

    [ConsoleMethod(nameof(JumpItem), "Jump Sprite item from a position to another"), Preserve]
    public static async UniTask JumpItem(Sprite sprite, Transform source, Transform destination) {
      Vector3 sourcePosition = source.position;
      Actor sourceActor = source.GetComponent<Actor>();
      // With an Actor on the source, the item leaves from its hand anchor instead of the
      // transform's pivot; the destination below gets the same rule.
      if (sourceActor) {
        sourcePosition = sourceActor.handPosition.position;
      }

      Vector3 destinationPosition = destination.position;
      Actor destinationActor = destination.GetComponent<Actor>();
      if (destinationActor) {
        destinationPosition = destinationActor.handPosition.position;
      }

      await SingletonMB<ItemJumpManager>.I.DoJumpItemAsync(sprite, sourcePosition, destinationPosition, false);
    }

    [ConsoleMethod(nameof(SpawnItem), "Spawn item"), Preserve]
    public static void SpawnItem(string spriteName, string id, Transform target) {
      // Prefab takes priority: a name present as both prefab and sprite spawns the prefab, and a
      // name matching neither spawns nothing.
      var prefab = SingletonSO<GlobalRef>.I.spriteLibrary.GetPrefab(spriteName);
      if (prefab) {
        SpawnItem(prefab, id, target);
        return;
      }

      var sprite = SingletonSO<GlobalRef>.I.spriteLibrary.GetSprite(spriteName);
      if (sprite) {
        SpawnItem(sprite, id, target);
        return;
      }
    }

    [ConsoleMethod(nameof(SpawnItem), "Spawn item"), Preserve]
    public static void SpawnItem(string spriteName, string id, Transform target, float offsetX, float offsetY) {
      var prefab = SingletonSO<GlobalRef>.I.spriteLibrary.GetPrefab(spriteName);
      if (prefab) {
        SpawnItem(prefab, id, target, offsetX, offsetY);
        return;
      }

      var sprite = SingletonSO<GlobalRef>.I.spriteLibrary.GetSprite(spriteName);
      if (sprite) {
        SpawnItem(sprite, id, target, offsetX, offsetY);
        return;
      }
    }

    public static void SpawnItem(GameObject prefab, string id, Transform target) {
      SpawnItem(prefab, id, target, 0, 0);
    }

    public static void SpawnItem(Sprite sprite, string id, Transform target) {
      SpawnItem(sprite, id, target, 0, 0);
    }

    public static void SpawnItem(GameObject prefab, string id, Transform target, float offsetX, float offsetY) {
      var spawned = GameObject.Instantiate(prefab);
      spawned.name = id;
      // The offset is added in game coordinates, not world: a target at game (3, 2) with offsets
      // (1, -0.5) lands at game (4, 1.5), then converts back to world space.
      var targetPosition = CustomCoordinate.WorldToGameCoordinate(target.position) + new Vector3(offsetX, offsetY);
      spawned.transform.position = CustomCoordinate.GameToWorldCoordinate(targetPosition);
      // Instantiate without a parent leaves the copy at the scene root, so this local rotation is
      // also its world rotation.
      spawned.transform.localRotation = Quaternion.identity;
    }

    public static void SpawnItem(Sprite sprite, string id, Transform target, float offsetX, float offsetY) {
      // No prefab here: a bare GameObject gets a SpriteRenderer showing the sprite, named by id
      // and placed with the same offset rule.
      var spawned = new GameObject().AddComponent<SpriteRenderer>();
      spawned.gameObject.name = id;
      spawned.sprite = sprite;
      var targetPosition = CustomCoordinate.WorldToGameCoordinate(target.position) + new Vector3(offsetX, offsetY);
      spawned.transform.position = CustomCoordinate.GameToWorldCoordinate(targetPosition);
      spawned.transform.localRotation = Quaternion.identity;
    }
  }
}
