/*
 * Fades this object's SpriteRenderer in or out with DOTween. It can activate the object before
 * showing and deactivate it after hiding. Each fade kills the previous tween, so a new Show or
 * Hide takes over mid-fade from the current alpha. Show and Hide wrap the awaitable versions with
 * the destroy token and suppress cancellation.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;

public class ShowHideSprite : MonoBehaviour
{
    public Tween fadeTween = null!;
    
    public bool autoActive = true;

    public float showDuration = 0.3f;
    public Ease showEase = Ease.InOutSine;

    public float hideDuration = 0.3f;
    public Ease hideEase = Ease.InOutSine;

    private void OnDestroy()
    {
        fadeTween?.Kill(false);
    }

    public void Show()
    {
        ShowAsync(this.GetCancellationTokenOnDestroy()).SuppressCancellationThrow().Forget();
    }

    public void Hide()
    {
        HideAsync(this.GetCancellationTokenOnDestroy()).SuppressCancellationThrow().Forget();
    }

    public async UniTask ShowAsync(CancellationToken ct = default)
    {
        if (QuitUtil.isDestroying) return;
        
        if (autoActive) gameObject.SetActive(true);
        
        // Killing without completing leaves alpha where it stopped, so the new fade continues from
        // there.
        fadeTween?.Kill(false);
        var sr = GetComponent<SpriteRenderer>();
        // Without a SpriteRenderer the object is still activated but nothing fades.
        if (sr == null) return;
        fadeTween = sr.DOFade(1, showDuration)
            .SetEase(showEase)
            .SetLink(sr.gameObject);
        await fadeTween.MustComplete(ct);
    }

    public async UniTask HideAsync(CancellationToken ct = default)
    {
        if (QuitUtil.isDestroying) return;
        fadeTween?.Kill(false);
        var sr = GetComponent<SpriteRenderer>();
        if (sr == null) return;
        fadeTween = sr.DOFade(0, hideDuration)
            .SetEase(hideEase)
            .SetLink(sr.gameObject);
        await fadeTween.MustComplete(ct);
        // Deactivation waits for the fade to finish so the sprite visibly fades out first.
        if (autoActive)
            gameObject.SetActive(false);
    }
}
