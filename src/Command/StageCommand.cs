/*
 * Console commands for staging: scene changes, Cinemachine camera switches, blend timing, and
 * screen effects and popup images handed to ScreenFXManager. Cameras switch by enabling only the
 * chosen virtual camera and letting the brain blend; MoveCamera waits for the brain's
 * blend-finished event, while SetCameraPos forces a cut. Blend time lives on the brain's default
 * blend, shared by every later switch until changed or reset. Image commands resolve a name to a
 * prefab before a sprite, and ShowImageOnce chains show, player input and hide.
 */
using System;
using Cinemachine;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Scripting;
using IngameDebugConsole;
using Command;

namespace Command {
  public static class StageCommand {
    /// <summary>
    /// Seconds restored by ResetCameraDuration.
    /// </summary>
    private static float defaultCameraDuration = 0.3f;
    /// <summary>
    /// Zero-length cut swapped in temporarily by SetCameraPos so the switch completes in one
    /// update.
    /// </summary>
    private static CinemachineBlendDefinition cutBlend =
          new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.Cut, 0);

    [ConsoleMethod(nameof(SetScene), "Change The Scene"), Preserve]
    public static async UniTask SetScene(string sceneName) {
      await SingletonSO<GlobalRef>.I.GoToScene_Cutscene(sceneName);
    }

    [ConsoleMethod(nameof(SetCameraPos), "Move Instantly Virtual Camera"), Preserve]
    public static void SetCameraPos(CinemachineVirtualCamera virtualCamera) {
      var brain = GameObject.FindObjectOfType<CinemachineBrain>();
      // Saved so the brain's normal blend, including any time set by SetCameraDuration, returns
      // after the cut.
      var prevBlend = brain.m_DefaultBlend;
      brain.m_DefaultBlend = cutBlend;
      // The task isn't awaited; MoveCamera toggles the cameras before its first await, so
      // ManualUpdate below already sees the new camera under the cut blend.
      MoveCamera(virtualCamera);
      brain.ManualUpdate();
      brain.m_DefaultBlend = prevBlend;
    }

    [ConsoleMethod(nameof(MoveCamera), "Change Virtual Camera"), Preserve]
    public static async UniTask MoveCamera(CinemachineVirtualCamera virtualCamera) {
      var brain = GameObject.FindObjectOfType<CinemachineBrain>();
      // Compared by name, so when the target is already live this returns at once without waiting
      // for a blend.
      if (brain.ActiveVirtualCamera?.Name != virtualCamera.Name) {
        // Taken before the cameras are toggled so a blend-finished event raised by the switch
        // isn't missed.
        var moveTask = brain.GetComponent<CinemachineBrainEvent>().OnBlendFinished.ToUniTask();

        // Passing true includes inactive objects; every virtual camera but the target is disabled,
        // leaving the brain one camera to blend to.
        foreach (var virtualCam in GameObject.FindObjectsOfType<CinemachineVirtualCamera>(true)) {
          virtualCam.enabled = virtualCam == virtualCamera;
        }

        await moveTask;
      }
    }

    [ConsoleMethod(nameof(SetCameraDuration), "Set Camera Movement Duration"), Preserve]
    public static void SetCameraDuration(float duration) {
      // Changes only the time of the default blend, keeping its style, and affects all later
      // switches including MoveCamera.
      GameObject.FindObjectOfType<CinemachineBrain>().m_DefaultBlend.m_Time = duration;
    }

    [ConsoleMethod(nameof(ResetCameraDuration), "Set Camera Movement Duration"), Preserve]
    public static void ResetCameraDuration() {
      SetCameraDuration(defaultCameraDuration);
    }

    [ConsoleMethod(nameof(FadeIn), "Fade In Screen Effect"), Preserve]
    public static async UniTask FadeIn() {
      await SingletonMB<ScreenFXManager>.I.FadeIn();
    }

    [ConsoleMethod(nameof(FadeIn), "Fade In Screen Effect"), Preserve]
    public static async UniTask FadeIn(float duration) {
      await SingletonMB<ScreenFXManager>.I.FadeIn(duration);
    }

    [ConsoleMethod(nameof(FadeOut), "Fade Out Screen Effect"), Preserve]
    public static async UniTask FadeOut() {
      await SingletonMB<ScreenFXManager>.I.FadeOut();
    }

    [ConsoleMethod(nameof(FadeOut), "Fade Out Screen Effect"), Preserve]
    public static async UniTask FadeOut(float duration) {
      await SingletonMB<ScreenFXManager>.I.FadeOut(duration);
    }

    [ConsoleMethod(nameof(FlashIn), "Flash In Screen Effect"), Preserve]
    public static async UniTask FlashIn() {
      await SingletonMB<ScreenFXManager>.I.FlashIn();
    }

    [ConsoleMethod(nameof(FlashIn), "Flash In Screen Effect"), Preserve]
    public static async UniTask FlashIn(float duration) {
      await SingletonMB<ScreenFXManager>.I.FlashIn(duration);
    }

    [ConsoleMethod(nameof(FlashOut), "Flash Out Screen Effect"), Preserve]
    public static async UniTask FlashOut() {
      await SingletonMB<ScreenFXManager>.I.FlashOut();
    }

    [ConsoleMethod(nameof(FlashOut), "Flash Out Screen Effect"), Preserve]
    public static async UniTask FlashOut(float duration) {
      await SingletonMB<ScreenFXManager>.I.FlashOut(duration);
    }

    [ConsoleMethod(nameof(Flash), "Flash Screen Effect"), Preserve]
    public static async UniTask Flash() {
      // Passes a count of 1 to ScreenFXManager.
      await SingletonMB<ScreenFXManager>.I.Flash(1);
    }

    [ConsoleMethod(nameof(Flash), "Flash Screen Effect"), Preserve]
    public static async UniTask Flash(int count, float duration) {
      await SingletonMB<ScreenFXManager>.I.Flash(count, duration);
    }

    [ConsoleMethod(nameof(ShowImage), "Show Popup Image"), Preserve]
    public static async UniTask ShowImage(string spriteName) {
      // A prefab wins over a sprite of the same name; if neither resolves, nothing is shown and
      // the task completes at once.
      var prefab = SingletonSO<GlobalRef>.I.spriteLibrary.GetPrefab(spriteName);
      if (prefab) {
        await ShowImage(prefab);
        return;
      }

      var sprite = SingletonSO<GlobalRef>.I.spriteLibrary.GetSprite(spriteName);
      if (sprite) {
        await ShowImage(sprite);
      }
    }

    public static async UniTask ShowImage(Sprite sprite) {
      await SingletonMB<ScreenFXManager>.I.ShowImage(sprite);
    }

    public static async UniTask ShowImage(GameObject prefab) {
      await SingletonMB<ScreenFXManager>.I.ShowImage(prefab);
    }

    [ConsoleMethod(nameof(HideImage), "Hide Popup Image"), Preserve]
    public static async UniTask HideImage() {
      await SingletonMB<ScreenFXManager>.I.HideImage();
    }

    [ConsoleMethod(nameof(ShowImageOnce), "Show Popup Image, Wait Input, Hide"), Preserve]
    public static async UniTask ShowImageOnce(string spriteName) {
      var prefab = SingletonSO<GlobalRef>.I.spriteLibrary.GetPrefab(spriteName);
      if (prefab) {
        await ShowImageOnce(prefab);
        return;
      }

      var sprite = SingletonSO<GlobalRef>.I.spriteLibrary.GetSprite(spriteName);
      if (sprite) {
        await ShowImageOnce(sprite);
      }
    }

    public static async UniTask ShowImageOnce(Sprite sprite) {
      await ShowImage(sprite);
      // Waits until StoryManager reports player input, so the image stays up until then before
      // HideImage.
      await GameplayCommand.WaitInput();
      await HideImage();
    }

    public static async UniTask ShowImageOnce(GameObject prefab) {
      await ShowImage(prefab);
      await GameplayCommand.WaitInput();
      await HideImage();
    }
  }
}
