/*
 * Drives the level-selection UI by scaling the book panel and the progression panel in and out
 * with 0.5 s tweens, turning the back button's input on and off together with the books. It holds
 * a UIState whose setter calls UpdateState on every assignment. populateBooks pairs each
 * ProgressionBookUI under the books object with the level progression at the same index.
 */
using Core;
using Core.LevelManagement;
using DG.Tweening;
using UnityEngine;

public class LevelSelectionManager : SingletonSceneMB<LevelSelectionManager>
{
    [SerializeField] private MB_Scripts.ButtonKeyObject backButton;
    [SerializeField] private GameObject booksObject;
    [SerializeField] private LevelSelectionUI selectionObject;

    public enum UIState
    {
        RestaurantSelection,
        LevelSelection
    }
    
    private UIState _state;
    
    public UIState state
    {
        get => _state;
        set
        {
            _state = value;
            UpdateState();
        }
    }
    
    protected override void SingletonStarted()
    {
    }
    
    private void populateBooks()
    {
        var progressionLevels = SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions;
        // The loop is bounded by the returned list, so progressionLevels must hold at least as
        // many entries as there are books.
        var bookInstances = ComponentUtil.GetComponentList<ProgressionBookUI>(booksObject.transform, progressionLevels.Count);
        for (int i = 0; i < bookInstances.Count; i++)
        {
            var book = bookInstances[i];
            var levelProgression = progressionLevels[i];
            book.levelProgression = levelProgression;
        }
    }

    public void SetStateRestaurantSelection()
    {
        
    }
    
    public void SetStateLevelSelection()
    {
        
    }

    public void UpdateState()
    {
        
    }

    public void OpenBooks()
    {
        backButton.SetReceiveInput(true);
        booksObject.SetActive(true);
        // Killing first stops a running close tween, so its completion callback cannot deactivate
        // the panel after it has been reopened.
        booksObject.transform.DOKill();
        booksObject.transform.DOScale(1, 0.5f).From(0).SetEase(Ease.OutBack).SetLink(booksObject);
    }
    
    public void CloseBooks()
    {
        backButton.SetReceiveInput(false);
        booksObject.transform.DOKill();
        // The panel is deactivated only once the shrink finishes; until then it stays active,
        // though back input is already off.
        booksObject.transform.DOScale(0, 0.5f).From(1).SetEase(Ease.InBack).SetLink(booksObject).OnComplete(() =>
        {
            booksObject.SetActive(false);
        });
    }

    public void OpenProgression()
    {
        selectionObject.gameObject.SetActive(true);
        selectionObject.transform.DOKill();
        selectionObject.transform.DOScale(1, 0.5f).From(0).SetEase(Ease.OutBack).SetLink(selectionObject.gameObject);
    }
    
    public void CloseProgression()
    {
        selectionObject.transform.DOKill();
        selectionObject.transform.DOScale(0, 0.5f).From(1).SetEase(Ease.InBack).SetLink(selectionObject.gameObject).OnComplete(() =>
        {
            selectionObject.gameObject.SetActive(false);
        });
    }

    public void SelectProgression(LevelProgression progression)
    {
        
    }
    
}
