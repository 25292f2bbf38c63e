/*
 * Extends SpriteState with a wipe. Each State assignment, even to the same value, fills an overlay
 * Image from 0 to 1 showing the new sprite. On completion it applies the sprite to the base
 * targets, hides the overlay and raises onTransitionComplete. Update pushes the chosen fill origin
 * to the overlay every frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SpriteStateTransition : SpriteState
{
    public UnityEvent onTransitionComplete = new();

    [SerializeField] private Image transitionImage;
    [SerializeField] private float transitionDuration;
    [SerializeField] private bool reverse = false;

    private int _fillOrigin;

    public override int State
    {
        get => _state;
        set
        {
            if (_state != value)
            {
                _state = value;
                onStageChanged?.Invoke();
            }
            // Runs even when the value is unchanged, so reassigning a state replays the wipe.
            Transition();
        }
    }

    private void Transition()
    {
        if (transitionImage == null)
            return;
        transitionImage.gameObject.SetActive(true);
        var state = Mathf.Clamp(_state, 0, sprites.Count - 1);
        transitionImage.sprite = sprites.Count > 0 ? sprites[state] : null;

        // Fill is set to 0 at once and then tweens to 1 over transitionDuration.
        transitionImage.DOFillAmount(1, transitionDuration)
            .From(0, true)
            .OnComplete(() =>
            {
                RefreshUI();
                Kill();
                transitionImage.gameObject.SetActive(false);
                onTransitionComplete.Invoke();
            })
            .SetLink(transitionImage.gameObject);
    }

    void Update()
    {
        if (transitionImage == null)
            return;
        var origin = _fillOrigin;
        if (reverse)
        {
            // Reverse only swaps 0 and 1; any other origin becomes 0, so origin 2 reversed gives
            // 0.
            origin = _fillOrigin is 0 ? 1 : 0;
        }
        transitionImage.fillOrigin = origin;
    }

    public void SetFill(int fillOrigin)
    {
        _fillOrigin = fillOrigin;
    }

    public void Reverse()
    {
        // Flips the stored origin the same way: 0 becomes 1, and anything else becomes 0.
        _fillOrigin = _fillOrigin is 0 ? 1 : 0;
    }

    public void Kill()
    {
        DOTween.Kill(transitionImage, false);
    }
}
