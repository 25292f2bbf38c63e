/*
 * Shows a short text popup that rises 200 units and fades out over one second, then destroys
 * itself. The static Spawn methods instantiate the shared prefab under a parent, fill it with text
 * (or the library's display string for a key), and place it at the parent's anchor.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class KeyDisplayPopUp : MonoBehaviour
{
    private TMP_Text text;
    private CanvasGroup cg;

    private void Awake()
    {
        text = GetComponent<TMP_Text>();
        cg = GetComponent<CanvasGroup>();
    }

    public void Setup(Key key)
    {
        Setup(SingletonSO<KeyDisplayLibrary>.I.GetDisplay(key));
    }
    
    public void Setup(string txt)
    {
        text.text = txt;
        
        // SetLink ties the sequence to this GameObject, so destroying the object also kills the
        // tween.
        var seq = DOTween.Sequence().SetLink(gameObject);

        seq.Join(
            transform.DOLocalMoveY(200, 1).SetRelative()
        );
        
        // From(1, true) starts the fade at full opacity, and the fade runs at the same time as the
        // upward move.
        seq.Join(
            cg.DOFade(0, 1).From(1, true)
            );
        
        seq.AppendCallback(() => Destroy(gameObject));

    }

    public static KeyDisplayPopUp Spawn(string text, Transform parent)
    {
        var popUp = Instantiate(SingletonSO<GlobalRef>.I.KeyDisplayPopUpPrefab, parent);
        popUp.Setup(text);
        // Instantiate runs Awake on an active prefab before returning, so text and cg are already
        // set when Setup runs.
        popUp.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        return popUp;
    }
    
    public static KeyDisplayPopUp Spawn(Key key, Transform parent)
    {
        var popUp = Instantiate(SingletonSO<GlobalRef>.I.KeyDisplayPopUpPrefab, parent);
        popUp.Setup(key);
        popUp.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        
        return popUp;
    }
}
