/*
 * Picks a left- or right-facing sprite from whether the transform is mirrored in world space. It
 * checks on enable and every frame, in edit mode too. Mirroring is found from the sign of the z
 * part of the cross product of the world X and Y axes. The chosen sprite is then also flipped with
 * flipX.
 */
using Core;
using RS;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer)), ExecuteAlways]
public class SpriteText : MonoBehaviour
{
    public enum Facing
    {
        LEFT,
        RIGHT
    }

    public Sprite facingLeftSprite;
    public Sprite facingRightSprite;
    public Facing defaultFacing = Facing.RIGHT;

    bool _isFlipped = false;

    public bool isFlipped
    {
        get => _isFlipped;
        private set
        {
            _isFlipped = value;
            UpdateDisplay();
        }
    }

    void OnEnable()
    {
        CheckFlipped();
    }

    void Update()
    {
        CheckFlipped();
    }

    void CheckFlipped()
    {
        var worldToLocalMatrix = transform.localToWorldMatrix;
        var x = worldToLocalMatrix.GetColumn(0);
        var y = worldToLocalMatrix.GetColumn(1);
        // Scale (-1, 1, 1) gives axes (-1,0,0) and (0,1,0), whose cross product has z = -1, so it
        // is flipped. Negating both x and y is a rotation and gives z = +1.
        isFlipped = Vector3.Cross(x, y).z < 0f;
    }

    void UpdateDisplay()
    {
        var sr = GetComponent<SpriteRenderer>();

        // With RIGHT as default, an unflipped object shows the right sprite; LEFT inverts the
        // choice.
        var spriteIsRight =
            defaultFacing == Facing.RIGHT
            ? !isFlipped
            : isFlipped;

        sr.sprite = spriteIsRight ? facingRightSprite : facingLeftSprite;
        sr.flipX = isFlipped;
    }
}
