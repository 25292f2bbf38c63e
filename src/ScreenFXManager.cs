/*
 * Drives the full-screen overlay effects on one canvas: a fade to and from black, a white flash, a
 * popup that shows a sprite or a spawned prefab, and a narration line. Each effect has its own
 * tween field. Starting an effect kills the running tween of the same kind, so the latest call
 * wins. Every scene load points the canvas at the UI camera from GlobalRef. Outside cutscenes, a
 * scene load also switches off the fade, flash and popup groups.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Eflatun.SceneReference;
using TMPro;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScreenFXManager : SingletonMB<ScreenFXManager>
{
    public Canvas canvas;
    public CanvasGroup fadeGroup;
    public CanvasGroup flashGroup;
    public CanvasGroup showImageGroup;
    public Image image;
    public Transform prefabContainer;
    public TMP_Text narrationText;
    
    public float fadeDefaultDuration = 1f;
    public float flashDefaultDuration = 0.6f;
    public float showImageDefaultDuration = 0.3f;
    public float narrationDefaultFadeDuration = 0.3f;
    
    Tween fadeTween;
    Tween flashTween;
    Tween showImageTween;
    Tween narrationTween;
    /// <summary>
    /// Set by HideImage and cleared by ShowImage, so an awaited hide can tell whether a show
    /// interrupted it.
    /// </summary>
    bool hidingImage;
    
    protected override void SingletonAwakened()
    {
        base.SingletonAwakened();

        // The two-argument overload matches the sceneLoaded delegate. It is removed again in
        // SingletonDestroyed.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneLoaded;
    }

    protected override void SingletonStarted()
    {
        base.SingletonStarted();
        
        // Clears all three overlays before the first scene setup below switches off their objects.
        fadeGroup.alpha = 0;
        flashGroup.alpha = 0;
        showImageGroup.alpha = 0;
        
        SceneLoaded();
    }

    protected override void SingletonDestroyed()
    {
        base.SingletonDestroyed();
        
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneLoaded;
    }
    
    public UniTask ShowImage(Sprite sprite)
    {
        return ShowImage(sprite, showImageDefaultDuration);
    }
    
    public UniTask ShowImage(GameObject prefab)
    {
        return ShowImage(prefab, showImageDefaultDuration);
    }
    
    public async UniTask ShowImage(Sprite sprite, float duration)
    {
        image.gameObject.SetActive(true);
        prefabContainer.gameObject.SetActive(false);
        
        image.sprite = sprite;
        await ShowImage(duration);
    }
    
    public async UniTask ShowImage(GameObject prefab, float duration)
    {
        prefabContainer.gameObject.SetActive(true);
        image.gameObject.SetActive(false);

        // Destroy is deferred to the end of the frame, so the old children still exist while this
        // loop and the Instantiate run. Only the new instance survives.
        foreach (Transform child in prefabContainer)
        {
            Destroy(child.gameObject);
        }
        
        Instantiate(prefab, prefabContainer);
        
        await ShowImage(duration);
    }
    
    public async UniTask ShowImage(float duration)
    {
        // Returns at once while the group is active and not hiding, so a second call neither
        // restarts the fade nor plays the open sound again, even though the callers have already
        // swapped the sprite or prefab. A running hide is stopped and the image shown again.
        if (showImageGroup.gameObject.activeSelf && !hidingImage) return;
        hidingImage = false;
        
        showImageTween?.Kill();
        showImageGroup.gameObject.SetActive(true);

        // SetLink ties the tween to the group object, so destroying that object kills the tween.
        showImageTween = showImageGroup.DOFade(1, duration).From(0).SetLink(showImageGroup.gameObject);
        SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.UI.OpenUI);
        await showImageTween;
    }
    
    public UniTask HideImage()
    {
        return HideImage(showImageDefaultDuration);
    }
    
    public async UniTask HideImage(float duration)
    {
        if (!showImageGroup.gameObject.activeSelf) return;
        hidingImage = true;
        
        showImageTween?.Kill();
        showImageGroup.gameObject.SetActive(true);

        showImageTween = showImageGroup.DOFade(0, duration).From(1).SetLink(showImageGroup.gameObject);
        SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.UI.CloseUI);
        await showImageTween;
        
        // A ShowImage during the fade cleared hidingImage and keeps the group.
        if (hidingImage) showImageGroup.gameObject.SetActive(false);
    }
    
    public UniTask FadeIn()
    {
        return FadeIn(fadeDefaultDuration);
    }
    
    public async UniTask FadeIn(float duration)
    {
        if (fadeGroup == null) return;
        
        fadeTween?.Kill();

        // Speed-based with speed 1/duration means a full 0-to-1 change takes duration seconds. A
        // partial change takes proportionally less: with duration 2 the speed is 0.5, so fading
        // from alpha 0.5 takes 1 second.
        fadeTween = fadeGroup.DOFade(0, 1f / duration).SetSpeedBased().SetLink(fadeGroup.gameObject);
        await fadeTween;
        
        // Only a faded-in screen switches its blocker object off. FadeOut switches it back on
        // before fading.
        fadeGroup.gameObject.SetActive(false);
    }
    
    public UniTask FadeOut()
    {
        return FadeOut(fadeDefaultDuration);
    }
    
    public async UniTask FadeOut(float duration)
    {
        if (fadeGroup == null) return;
        
        fadeTween?.Kill();
        fadeGroup.gameObject.SetActive(true);

        fadeTween = fadeGroup.DOFade(1, 1f / duration).SetSpeedBased().SetLink(fadeGroup.gameObject);
        await fadeTween;
    }
    
    public async UniTask ShowNarration(string dialogue, float duration)
    {
        // Fades in, holds the text for duration seconds, then fades it out. The fade time itself
        // comes from narrationDefaultFadeDuration.
        await ShowNarration(dialogue);
        await AsyncUtil.Delay(duration, default(CancellationToken), default(PauseToken));
        await HideNarration();
    }
    
    public async UniTask ShowNarration(string dialogue)
    {
        if (narrationText == null) return;
        
        // Any current line first fades to 0 and is deactivated, so the new text never replaces a
        // visible line mid-fade.
        await HideNarration();
        
        narrationTween?.Kill();
        narrationText.text = dialogue;

        narrationText.gameObject.SetActive(true);
        narrationTween = narrationText.DOFade(1, 1f / narrationDefaultFadeDuration).SetSpeedBased().SetLink(narrationText.gameObject);
        await narrationTween;
    }
    
    public async UniTask HideNarration()
    {
        if (narrationText == null) return;
        
        narrationTween?.Kill();
        // Runs even when the text is already hidden. After the fade the object is switched off.
        narrationTween = narrationText.DOFade(0, 1f / narrationDefaultFadeDuration).SetSpeedBased().SetLink(narrationText.gameObject);
        await narrationTween;
        
        narrationText.gameObject.SetActive(false);
    }

    public async UniTask FlashIn(float duration)
    {
        if (flashGroup == null) return;
        
        flashTween?.Kill();
        // A speed of 2/duration makes a full fade take half of duration. With the default 0.6,
        // FlashOut and then FlashIn take 0.3 seconds each, 0.6 in total.
        flashTween = flashGroup.DOFade(0, 2f / duration).SetSpeedBased().SetLink(flashGroup.gameObject);
        await flashTween;

        flashGroup.gameObject.SetActive(false);
    }
    
    public async UniTask FlashOut(float duration)
    {
        if (flashGroup == null) return;
        
        flashTween?.Kill();
        flashGroup.gameObject.SetActive(true);

        flashTween = flashGroup.DOFade(1, 2f / duration).SetSpeedBased().SetLink(flashGroup.gameObject);
        await flashTween;
    }
    
    public async UniTask FlashIn()
    {
        await FlashIn(flashDefaultDuration);
    }
    
    public async UniTask FlashOut()
    {
        await FlashOut(flashDefaultDuration);
    }
    
    public UniTask Flash()
    {
        return Flash(1, flashDefaultDuration);
    }
    
    public UniTask Flash(int count)
    {
        return Flash(count, flashDefaultDuration);
    }
    
    public async UniTask Flash(int count, float duration)
    {
        if (flashGroup == null) return;
        
        flashTween?.Kill();
        flashGroup.gameObject.SetActive(true);

        // The tween lasts duration times count. The Flash ease with overshoot count*2 makes count
        // rises and falls and ends back at the From value 0. For example, count 3 at 0.6 seconds
        // gives three flashes over 1.8 seconds. The group is then switched off.
        flashTween = flashGroup.DOFade(1, duration * count).From(0).SetEase(Ease.Flash, count * 2).SetLink(flashGroup.gameObject);
        await flashTween;

        flashGroup.gameObject.SetActive(false);
    }
    
    void SceneLoaded()
    {
        UpdateCamera();
        
        // During a cutscene the overlays keep their state across the load, so a fade carried into
        // the new scene stays visible. Narration text is never touched here.
        if (!SingletonSO<GlobalRef>.I.isCutscene.Value)
        {
            fadeGroup.gameObject.SetActive(false);
            flashGroup.gameObject.SetActive(false);
            showImageGroup.gameObject.SetActive(false);
        }
    }

    void SceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        SceneLoaded();
    }

    void UpdateCamera()
    {
        // Re-read on every scene load rather than cached, so the canvas always renders through the
        // camera GlobalRef holds at that moment.
        canvas.worldCamera = SingletonSO<GlobalRef>.I.uiCamera;
    }
}
