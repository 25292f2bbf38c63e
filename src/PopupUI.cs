/*
 * Spawns popups at a world position from prefabs held by the GlobalRef singleton, fills in their
 * text and optional sprite state, and destroys each popup once its animator signals the end of its
 * animation.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class PopupUI : MonoBehaviour
{
    [SerializeField] private SpriteState spriteState;
    [SerializeField] private TMP_Text label;
    [SerializeField] private AnimatorEvent animatorEvent;

    private void Start()
    {
        animatorEvent.OnAnimationEnd.AddListener(() => { Destroy(gameObject); });
    }

    public void Setup(string text, int state)
    {
        Setup(text);
        // The null checks let prefabs without a label or sprite state use the same Setup calls.
        if (spriteState != null)
        {
            spriteState.State = state;
        }
    }

    public void Setup(string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }

    public static PopupUI SpawnScore(string text, int state, Vector3 position)
    {
        var popupUI = Instantiate(SingletonSO<GlobalRef>.I.ScorePopupUIPrefab);
        popupUI.transform.position = position;
        popupUI.Setup(text, state);
        return popupUI;
    }

    public static PopupUI SpawnHeart(string text, Vector3 position)
    {
        var popupUI = Instantiate(SingletonSO<GlobalRef>.I.HeartPopupUIPrefab);
        popupUI.transform.position = position;
        popupUI.Setup(text);
        return popupUI;
    }

    public static PopupUI SpawnMouseClick(Vector3 position)
    {
        // No Setup call is made here, so the prefab's label and state stay as authored.
        var popupUI = Instantiate(SingletonSO<GlobalRef>.I.MouseClickPopupUIPrefab);
        popupUI.transform.position = position;
        return popupUI;
    }
}
