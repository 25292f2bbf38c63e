/*
 * Keeps a single-choice selection over a group of `ISelectable` items. The items come either from
 * the children or from a manual list. `UpdateList` subscribes to each item's `OnSelectedChanged`,
 * which feeds `OnSelectableSelected`. That method and the `selectedIndex` setter both end in
 * `OnSelectedIndexChanged`, which writes `isSelected` back onto every item and raises `OnChanged`
 * with the index. Two guard flags stop the callback loop that can arise when those writes reach
 * the item listeners again. Call `UpdateList` whenever the item set changes, so listeners and
 * selection states match the current items.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class IndexSelector : MonoBehaviour
{
    private bool preventRecursive = false;
    private bool preventRecursiveIndex = false;

    public bool alwaysSelected = true;
    [SerializeField]
    private int _selectedIndex = -1;
    public int selectedIndex
    {
        get => _selectedIndex;
        set
        {
            // Assigning the same index does nothing, so `OnChanged` fires only on a real change.
            if (_selectedIndex != value)
            {
                _selectedIndex = value;
                OnSelectedIndexChanged(true);
            }
        }
    }
    public ISelectable selectedSelectable
    {
        get
        {
            if (0 <= selectedIndex && selectedIndex < selectables.Count)
            {
                return selectables[selectedIndex];
            }
            else
            {
                return null;
            }
        }
    }

    public bool populateChildren = true;
    [SerializeField]
    private List<ISelectable> manualSelectables = new List<ISelectable>();

    /// <summary>
    /// Recomputed on every read, so each use of `selectables` queries the hierarchy again.
    /// </summary>
    private List<ISelectable> childrenSelectables => GetComponentsInChildren<ISelectable>().ToList();

    public List<ISelectable> selectables => populateChildren ? childrenSelectables : manualSelectables;

    /// <summary>
    /// Stores each subscribed event together with its delegate, so the next `UpdateList` can remove
    /// exactly the listeners it added.
    /// </summary>
    private List<(UnityEvent<bool> evt, UnityAction<bool> action)> _listeners = new List<(UnityEvent<bool> evt, UnityAction<bool> action)>();

    public UnityEvent<int> OnChanged = new UnityEvent<int>();

    // Start is called before the first frame update
    void Start()
    {
        UpdateList();
    }

    public void UpdateList()
    {
        // Do cleanup
        foreach (var listener in _listeners)
        {
            listener.evt.RemoveListener(listener.action);
        }
        _listeners.Clear();

        foreach (ISelectable selectable in selectables)
        {
            // Reset isSelected
            selectable.isSelected = false;

            // Setup listeners
            UnityAction<bool> listener = (bool value) => OnSelectableSelected(selectable, value);
            selectable.OnSelectedChanged.AddListener(listener);
            _listeners.Add((selectable.OnSelectedChanged, listener));
        }

        // Re-applies the current index to the freshly reset items without raising `OnChanged`.
        OnSelectedIndexChanged(false);
    }


    void OnValidate()
    {
        OnSelectedIndexChanged(true);
    }

    void OnSelectableSelected(ISelectable selectable, bool toggled)
    {
        if (preventRecursive || preventRecursiveIndex)
        {
            return;
        }
        preventRecursive = true;
        int prevSelectedIndex = _selectedIndex;
        if (toggled)
        {
            // Matches by reference and yields -1 if the item is not in the current list.
            _selectedIndex = selectables.FindIndex((ISelectable otherButton) => otherButton == selectable);
        }
        else
        {
            // When `alwaysSelected` is true the index is kept, so the sync below marks that item
            // as selected again. For example, with index 2, a deselect from item 2 leaves the
            // index at 2, re-selects item 2, and raises no `OnChanged` because the index did not
            // move.
            if (!alwaysSelected)
            {
                _selectedIndex = -1;
            }
        }

        OnSelectedIndexChanged(prevSelectedIndex != _selectedIndex);
        preventRecursive = false;
    }

    void OnSelectedIndexChanged(bool invokeOnChanged = true)
    {
        if (preventRecursiveIndex)
        {
            return;
        }
        preventRecursiveIndex = true;

        for (int i = 0; i < selectables.Count; i++)
        {
            ISelectable selectable = selectables[i];
            if (selectable == null)
            {
                continue;
            }
            bool isSelected = i == selectedIndex;
            // Writes only differing values, which limits how many items receive a new
            // `isSelected`.
            if (selectable.isSelected != isSelected)
            {
                selectable.isSelected = isSelected;
            }
        }

        if (invokeOnChanged)
        {
            OnChanged.Invoke(selectedIndex);
        }

        preventRecursiveIndex = false;
    }
}
