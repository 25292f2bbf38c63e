/*
 * Runs an in-game wiki. Bookmark buttons pick a category, and that category's unlocked entries
 * fill a pooled list of selection rows. Highlighting a row shows that entry's pages through the
 * page control and scrolls the list so the row is in view. Row highlight callbacks hand the arrow
 * keys to the rows above and below, which chains keyboard navigation. DisplayContent sets the
 * per-page text, sprite and spawned prefab, plus the patience and tip icons for the Customers
 * category. Start unlocks story intro and outro entries for each level with at least one star.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using MB_Scripts;
using UnityEngine;
using UnityEngine.UI;

public class WikiUI : MonoBehaviour
{
    [SerializeField]
    WikiCategorySO[]          categories;
    [SerializeField]
    WikiContentSO             locked;
    [SerializeField]
    ButtonKeyObject[]         bookmarkButtons;
    [SerializeField]
    RectTransform             contentSelectionParent;
    [SerializeField]
    SettingOptionUI           contentSelectionPrefab;
    [SerializeField]
    GameObject                contentObject;
    [SerializeField]
    TMPro.TextMeshProUGUI     categoryTitle;
    [SerializeField]
    TMPro.TextMeshProUGUI     contentTitle;
    [SerializeField]
    TMPro.TextMeshProUGUI     contentDesc;
    [SerializeField]
    LayoutElement             imageSize;
    [SerializeField]
    Image                     contentImage;
    [SerializeField]
    Transform                 contentPrefabParent;
    [SerializeField]
    PageControlUI             pageControl;
    [SerializeField] 
    CanvasGroup               customerObject;
    [SerializeField]
    SpriteState[]             patience;
    [SerializeField]
    SpriteState[]             tips;
    [SerializeField]
    ScrollRect                scrollRect;

    WikiContentSO _currentContent;
    /// <summary>
    /// Indexes both categories and bookmarkButtons; kept across disable so OnEnable reopens the
    /// same category.
    /// </summary>
    int           _currentCategoryIndex;

    /// <summary>
    /// Pool of rows that grows to the largest entry count seen; surplus rows are deactivated, not
    /// destroyed.
    /// </summary>
    readonly List<SettingOptionUI> _contentSelection = new();

    void Awake()
    {
        for (int i = 0; i < bookmarkButtons.Length; i++)
        {
            // Each listener captures its own copy of the index; reselecting the open category does
            // nothing.
            int index = i;
            bookmarkButtons[i].OnKeyReleased.AddListener(() =>
            {
                if (_currentCategoryIndex == index)
                    return;

                ViewCategory(index);
            });
        }
    }

    void Start()
    {
        foreach (var levelProgression in GlobalRef.I.levelProgressions.levelProgressions)
        {
            foreach (var level in levelProgression.progressions)
            {
                if (level.BestStarObtained > 0)
                {
                    // Keys take the form s:<story asset name>/Intro or /Outro, so a level with
                    // BestStarObtained 1 unlocks both of its story entries.
                    SavingManager.I.saveData.UnlockContent($"s:{level.storyInk.name}/Intro");
                    SavingManager.I.saveData.UnlockContent($"s:{level.storyInk.name}/Outro");
                }
            }
        }
    }

    void OnEnable()
    {
        ViewCategory(_currentCategoryIndex);
    }

    void OnDisable()
    {
        foreach (var contentUI in _contentSelection)
        {
            // Row listeners capture the current category's contents, and removing them here drops
            // those references while hidden.
            contentUI.onHighlighted.RemoveAllListeners();
        }
    }

    void ViewCategory(int categoryIndex)
    {
        for (int i = 0; i < bookmarkButtons.Length; i++)
        {
            bool isActive = i == categoryIndex;
            // The active bookmark gets state 1 and white text, and the others get state 0 and a
            // fixed RGB tint.
            Color color = isActive ? Color.white : new Color(0.3529412f, 0.172549f, 0.1058824f);
            bookmarkButtons[i].GetComponentInParent<SpriteState>().State = isActive ? 1 : 0;
            bookmarkButtons[i].transform.parent.GetComponentInChildren<TMPro.TextMeshProUGUI>().color = color;
        }

        var categorySO = categories[categoryIndex];
        // The category's own placeholder replaces the serialized one, so ViewContent falls back to
        // it for locked entries.
        locked = categorySO.Locked;
        categoryTitle.GetComponent<Localize>()?.SetTerm(categorySO.TitleLoc.mTerm);
        // Matched by asset name: the customer panel is shown only for the category named
        // Customers.
        customerObject.alpha = categorySO.name == "Customers" ? 1 : 0;
        imageSize.preferredHeight = categorySO.ImageHeight;

        WikiContentSO[] contents = categorySO.Contents.Where(x => x.IsUnlocked()).ToArray();

        // The content pane hides when no entry is unlocked; the rows are still cleared below.
        contentObject.SetActive(contents.Length != 0);
        _currentCategoryIndex = categoryIndex;

        foreach (var contentUI in _contentSelection)
        {
            // Clearing before reuse stops a pooled row from calling handlers that capture a
            // previous category's entries.
            contentUI.onHighlighted.RemoveAllListeners();
            contentUI.gameObject.SetActive(false);
        }

        for (int i = 0; i < contents.Length; i++)
        {
            int idx = i;
            WikiContentSO content = contents[i];

            // A row is created only when the pool is too short, e.g. a fourth entry with three
            // pooled rows instantiates one.
            if (_contentSelection.Count < i + 1)
            {
                var ui = Instantiate(contentSelectionPrefab, contentSelectionParent);
                _contentSelection.Add(ui);
            }

            _contentSelection[i].gameObject.SetActive(true);
            _contentSelection[i].SetText(content.IsUnlocked() ? content.Title : "???");
            _contentSelection[idx].onHighlighted.AddListener(b =>
            {
                // Only highlighting reacts; unhighlight notifications are ignored.
                if (b == false)
                    return;

                ScrollToSelectedTitle(_contentSelection[idx].RectTransform, idx, contents.Length);
                ViewContent(content);
                foreach (var contentUI in _contentSelection)
                {
                    contentUI.SetButtonKeyEnabled(false);
                }
                if (idx > 0)
                {
                    _contentSelection[idx - 1].SetButtonKey(UnityEngine.InputSystem.Key.UpArrow);
                    _contentSelection[idx - 1].Highlight(false);
                }

                if (idx < _contentSelection.Count - 1)
                {
                    _contentSelection[idx + 1].SetButtonKey(UnityEngine.InputSystem.Key.DownArrow);
                    _contentSelection[idx + 1].Highlight(false);
                }
            });
        }

        // Highlighting the first row fires its listener, which shows the first entry; every other
        // row is unhighlighted.
        for (int i = 0; i < _contentSelection.Count; i++)
        {
            _contentSelection[i].Highlight(i == 0);
        }
    }

    void ViewContent(WikiContentSO content)
    {
        // Re-highlighting the same entry keeps the current page instead of resetting to page 0.
        if (content == _currentContent)
            return;

        _currentContent = content.IsUnlocked() ? content : locked;
        contentTitle.SetText(_currentContent.Title);
        pageControl.SetTotalPage(_currentContent.Content.Length);
        // Removing old listeners first keeps DisplayContent registered only once.
        pageControl.applyChanged.RemoveAllListeners();
        pageControl.applyChanged.AddListener(DisplayContent);
        pageControl.SetPage(0);
    }

    void DisplayContent(int page)
    {
        try
        {
            // A page index past the end of the text array shows an empty description.
            contentDesc.SetText(_currentContent.Content.Length > page
                                    ? _currentContent.Content[page]
                                    : "");

            contentImage.sprite = _currentContent.ContentSprite.GetClamp(page);
            // The image is hidden when the page has no sprite.
            contentImage.gameObject.SetActive(contentImage.sprite != null);

            var prefab = _currentContent.ContentPrefab.GetClamp(page);
            ShowContentPrefab(prefab);

            if (categories[_currentCategoryIndex].name == "Customers")
            {
                if (_currentContent is not WikiContentCustomer customer)
                    return;

                // Icons light up from the first one: with Patience 3 and five icons, the states
                // are 1,1,1,0,0.
                for (int j = 0; j < patience.Length; j++)
                {
                    patience[j].State = j < customer.Patience ? 1 : 0;
                }

                for (int j = 0; j < tips.Length; j++)
                {
                    tips[j].State = j < customer.Tips ? 1 : 0;
                }
            }
        }
        catch (System.IndexOutOfRangeException)
        {
        }
    }

    void ShowContentPrefab(GameObject prefab)
    {
        // Existing page prefabs are destroyed before at most one new one is spawned under the same
        // parent.
        HideContentPrefab();

        if (prefab != null)
        {
            Instantiate(prefab, contentPrefabParent);
        }
    }

    void HideContentPrefab()
    {
        foreach (Transform t in contentPrefabParent)
        {
            Destroy(t.gameObject);
        }
    }

    bool IsItemVisible(RectTransform item)
    {
        var viewport = scrollRect.viewport;
        Vector3[] itemCorners = new Vector3[4];
        Vector3[] viewportCorners = new Vector3[4];
        item.GetWorldCorners(itemCorners);
        viewport.GetWorldCorners(viewportCorners);
        // GetWorldCorners orders corners bottom-left, top-left, top-right, bottom-right, so index
        // 1 gives the top edge and index 0 the bottom; each edge is pulled 1 unit inward.
        float viewportTop = viewportCorners[1].y - 1f;
        float viewportBottom = viewportCorners[0].y + 1f;
        bool isAbove = itemCorners[1].y > viewportTop;
        bool isBelow = itemCorners[0].y < viewportBottom;

        // An item counts as visible only when it lies wholly inside that band, so a partial
        // overlap still triggers a scroll.
        return (!isAbove && !isBelow);
    }

    void ScrollToSelectedTitle(RectTransform item, int index = 0, int count = 0)
    {
        if (IsItemVisible(item))
            return;

        // Layout is refreshed so the positions read next reflect rows that were just activated.
        Canvas.ForceUpdateCanvases();

        var viewport = scrollRect.viewport;
        Vector3 position = viewport.InverseTransformPoint(item.position);
        Vector3 contentPosition = viewport.InverseTransformPoint(contentSelectionParent.position);

        // The item's offset within the content, as a fraction of the scrollable range.
        float newYPosition = Mathf.Abs((position.y - contentPosition.y)
                                       / (contentSelectionParent.rect.height - viewport.rect.height));

        if (count != 0)
        {
            // When a count is given, it replaces the measured fraction: index 2 of 5 gives 0.5.
            newYPosition = Mathf.Clamp01((index * 1f) / (count - 1));
        }

        // A normalized vertical position of 1 is the top, so the fraction is inverted: index 0
        // gives 1, and the last index gives 0.
        float progress = Mathf.Clamp01(1 - newYPosition);

        scrollRect.verticalNormalizedPosition = progress;
    }
}
