using UnityEngine;

/// <summary>
/// Shows the named emoticon sprite for duration seconds, then destroys itself.
/// </summary>
public class Emoticon : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public float duration = 1f;

    public void Setup(string emoticonName)
    {
        spriteRenderer.sprite = SingletonSO<GlobalRef>.I.spriteLibrary.GetSprite(emoticonName);
        Destroy(gameObject, duration);
    }
}
