/*
 * Shows one level progression as a book card. UpdateDisplay copies its book and food sprites and a
 * star tally. Highlight animates the card's fade, dim overlay, scale and horizontal position
 * toward a shown, highlighted or hidden state, activating the card before it appears and
 * deactivating it when a hiding sequence completes.
 */
using Core.LevelManagement;
using DG.Tweening;
using TMPro;
using UnityAtoms;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.UI;

public class ProgressionBookUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;

    [SerializeField] private LevelProgression _levelProgression;

    public LevelProgression levelProgression
    {
        set
        {
            _levelProgression = value;
            UpdateDisplay();
        }
        get => _levelProgression;
    }

    public CanvasGroup canvasGroup;
    public Transform starCollectedGroup;
    public Image bookImage;
    public Image lockedImage;
    public Image foodImage;

    public Image dimOverlay;

    private Sequence _sequence;

    private void OnEnable()
    {
        UpdateDisplay();
    }

    private void OnDisable()
    {
        transform.localPosition = new Vector3(0, 20);
    }

    public void Highlight(bool isActive, bool isHighlighted, float posX)
    {
        UpdateDisplay();

        if (gameObject.activeSelf == false && isActive == false) return;

        bool showing = gameObject.activeSelf == false && isActive;
        bool hiding = gameObject.activeSelf == true && isActive == false;

        var clearColor = Color.clear;
        var overlayColor = new Color(0, 0, 0, 0.5f);
        var scaleActive = Vector3.one;
        var scaleNormal = Vector3.one * 0.9f;
        var scaleHidden = Vector3.one * 0.7f;
        const float animateDuration = 0.25f;

        if (showing)
        {
            // A newly shown card starts at full alpha and 0.7 scale, so it grows in rather than
            // fades in.
            canvasGroup.alpha = 1;
            transform.localScale = scaleHidden;
            gameObject.SetActive(true);
        }

        var alphaTarget = isActive == false ? 0 : 1;
        // A card that isn't highlighted is dimmed with half-opaque black; scale is 0.7 when
        // hidden, 1.0 when highlighted and 0.9 otherwise.
        var overlayColorTarget = isHighlighted == false ? overlayColor : clearColor; 
        var scaleTarget = isActive == false ? scaleHidden : isHighlighted ? scaleActive : scaleNormal;
        // A running sequence is killed first, so its completion can no longer hide a book shown again.
        _sequence?.Kill();
        // SetLink ties the sequence to this GameObject, so DOTween kills it if the card is
        // destroyed.
        var sequence = _sequence = DOTween.Sequence().SetLink(gameObject);
        sequence.Join(canvasGroup.DOFade(alphaTarget, animateDuration));
        sequence.Join(dimOverlay.DOColor(overlayColorTarget, animateDuration));
        sequence.Join(transform.DOScale(scaleTarget, animateDuration));
        sequence.Join(transform.DOLocalMoveX(posX, animateDuration));
        if (hiding)
        {
            sequence.OnComplete(() => { gameObject.SetActive(false); });
        }

        // The highlighted card is moved last among its siblings so it draws above the others. A
        // card being shown or hidden is moved first, behind them, and that later call wins for a
        // highlighted card that is just appearing.
        if (isActive && isHighlighted)
        {
            transform.SetAsLastSibling();
        }

        if (showing || hiding)
        {
            transform.SetAsFirstSibling();
        }

        // Unlike UpdateDisplay, these lines read levelProgression with no null check, so Highlight
        // needs one assigned.
        lockedImage.gameObject.SetActive(!levelProgression.IsAvailable());
        starCollectedGroup.gameObject.SetActive(levelProgression.IsAvailable());
    }

    public void UpdateDisplay()
    {
        if (!levelProgression) return;
        if (bookImage)
        {
            bookImage.sprite = levelProgression.levelType.bookImage;
        }
        if (lockedImage)
        {
            lockedImage.sprite = levelProgression.levelType.bookImage;
        }
        if (foodImage)
        {
            foodImage.sprite = levelProgression.levelType.foodImage;
        }
        if (text)
        {
            // Both counts are padded to two digits, so 7 of 15 stars shows as 07/15.
            text.SetText($"{_levelProgression.SumAllCurrentBestStarObtained():00}/{_levelProgression.SumAllStarTotal():00}");
        }
    }
}
