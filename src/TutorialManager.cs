/*
 * Pages through a tutorial level's pages on an overlay. RefreshUI fills the image, title,
 * description and a 1-based page counter, and toggles the navigation buttons. NextPage closes the
 * overlay after the last page, marks the tutorial as played and restores pausing. A
 * LevelStartedEvent binding is registered when the singleton awakes and removed when it is
 * destroyed.
 */
using MB_Scripts;
using RS.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : SingletonSceneMB<TutorialManager>
{
    [SerializeField] private GameObject tutorialOverlayObject;
    [SerializeField] private Image pageImage;
    [SerializeField] private TextMeshProUGUI pageTitle;
    [SerializeField] private TextMeshProUGUI pageDesc;
    [SerializeField] private TextMeshProUGUI pageNumber;
    [SerializeField] private ButtonKeyObject prevButton;
    [SerializeField] private ButtonKeyObject nextButton;
    [SerializeField] private ButtonKeyObject shiftButton;
    
    
    private TutorialLevel _tutorialLevel;
    /// <summary>
    /// Zero-based index into the tutorial level's pages.
    /// </summary>
    private int _currentIndex = 0;
    private EventBinding<LevelStartedEvent> _levelStartedBinding;
    
    protected override void SingletonAwakened()
    {
        base.SingletonAwakened();
        _levelStartedBinding = new EventBinding<LevelStartedEvent>(ShowTutorial);
        EventBus<LevelStartedEvent>.Register(_levelStartedBinding);
    }

    protected override void SingletonDestroyed()
    {
        base.SingletonDestroyed();
        EventBus<LevelStartedEvent>.Deregister(_levelStartedBinding);
    }

    private void ShowTutorial()
    {
    }

    private void RefreshUI()
    {
        TutorialPage page = _tutorialLevel.GetTutorialPageAt(_currentIndex);
        pageImage.sprite = page.pageImage;
        pageTitle.text = page.pageTitle;
        pageDesc.text = page.pageDesc;
        // Shown 1-based; index 0 of 3 pages reads "Page 1/3".
        pageNumber.text = $"Page {_currentIndex + 1}/{_tutorialLevel.GetTotalPage}";
        prevButton.gameObject.SetActive(_currentIndex > 0);
        // On the last page the shift button replaces next, so only one of the two is visible.
        bool isLast = _currentIndex + 1 == _tutorialLevel.GetTotalPage;
        nextButton.gameObject.SetActive(!isLast);
        shiftButton.gameObject.SetActive(isLast);
    }

    public void NextPage()
    {
        // Example: with 3 pages at index 2, 2 + 1 >= 3 closes the tutorial instead of advancing.
        if(_currentIndex + 1 >= _tutorialLevel.GetTotalPage)
        {
            // Closing also turns pausing back on and clears the forced pause.
            _tutorialLevel.TutorialPlayed = true;
            tutorialOverlayObject.SetActive(false);
            SingletonSO<GlobalRef>.I.SetCanPause(true);
            SingletonSO<GlobalRef>.I.ToggleForcePause(false);
            return;
        }
        _currentIndex++;
        RefreshUI();
    }

    public void PrevPage()
    {
        // Already at the first page; nothing changes.
        if(_currentIndex == 0) return;
        _currentIndex--;
        RefreshUI();
    }
}
