/*
 * A UIState that shows one sprite per state on whichever of a SpriteRenderer and UI Image are
 * assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteState : UIState
{
    public List<Sprite> sprites = new List<Sprite>();
    public SpriteRenderer spriteRenderer;
    public Image image;

    public override int StateCount => sprites.Count;

    public override void RefreshUI()
    {
        // Out-of-range states show the first or last sprite; with no sprites the clamp result is
        // unused and the sprite is cleared.
        var state = Mathf.Clamp(_state, 0, sprites.Count - 1);
        Sprite sprite = sprites.Count > 0 ? sprites[state] : null;
        if (spriteRenderer)
        {
            spriteRenderer.sprite = sprite;
        }
        if (image)
        {
            image.sprite = sprite;
        }
    }
}
