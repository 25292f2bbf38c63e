/*
 * Drives the endless-mode setup screen, where the player picks a restaurant and turns unlocked
 * dishes, customer types and upgrade levels on or off before starting a run. All choices are
 * written straight into dictionaries held by the EndlessSettings singleton, so the screen keeps no
 * selection state of its own. OnRestaurantSelected runs on enable, on start and on every prev/next
 * press. It resizes the three page controls and rebinds them to the Show*Group methods, which lay
 * out four items per page. Every toggle calls UpdateEndlessLevelValid, and that decides whether
 * the start button accepts input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.LevelManagement;
using MB_Scripts;
using NodeCanvas.Framework;
using TMPro;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class EndlessUI : MonoBehaviour
{
    /// <summary>
    /// Settings rows for keyboard navigation; only rows whose GameObject is active take part.
    /// </summary>
    [SerializeField] private SettingOptionUI[] options;

    [SerializeField] private TextWithWordObject startEndless;

    /// <summary>
    /// Restaurant list; its levelProgressions count bounds restaurantIndex and decides whether a
    /// next restaurant exists.
    /// </summary>
    [SerializeField] private LevelProgressionListSO restaurant;
    [SerializeField] private ButtonKeyObject prevButton;
    [SerializeField] private ButtonKeyObject nextButton;
    [SerializeField] private Image restaurantBookImage;

    [SerializeField] private DishGroupUI[] dishGroupUis;
    [SerializeField] private PageControlUI pageControl;

    [SerializeField] private PageControlUI customerPageControl;
    [SerializeField] private DishGroupUI[] customerGroups;

    [SerializeField] private UpgradeGroupUI[] upgradeGroupUis;
    [SerializeField] private PageControlUI upgradePageControl;

    /// <summary>
    /// Read again from the settings singleton on every access; its count drives the upgrade page
    /// count and range checks.
    /// </summary>
    private IReadOnlyList<AbstractUpgradeEffect> upgrades => SingletonSO<EndlessSettings>.I.endlessLevelType.upgradeData.upgrades;

    /// <summary>
    /// Rebuilt on every read, so each call re-queries the level type and save data. A dish that is
    /// still locked is also written into enabledDishes as false, so reading this property changes
    /// shared state and keeps locked dishes off in the run.
    /// </summary>
    private IReadOnlyList<FinalNode> dishes
    {
        get
        {
            var all = SingletonSO<EndlessSettings>.I.endlessLevelType.GetAllPossibleDish();
            var readOnlyList = new List<FinalNode>();
            
            foreach (var finalNode in all)
            {
                if (!ContentUnlocked(finalNode.Guid))
                {
                    enabledDishes[finalNode.name] = false;
                    continue;
                }
                
                readOnlyList.Add(finalNode);   
            }
            
            return readOnlyList;
        }
    }
    
    /// <summary>
    /// Same pattern as dishes: only unlocked customer types are returned, and each locked one is
    /// stored as disabled in enabledCustomers on every read.
    /// </summary>
    private IReadOnlyList<CustomerTypeSO> customerTypes
    {
        get
        {
            var readOnlyList = new List<CustomerTypeSO>();
            
            foreach (var customerType in SingletonSO<GlobalRef>.I.customerTypes)
            {
                if (ContentUnlocked(customerType.Guid))
                {
                    readOnlyList.Add(customerType);
                }
                else
                {
                    enabledCustomers[customerType.name] = false;
                }
            }
            
            return readOnlyList;
        }
    }

    /// <summary>
    /// True only when at least one unlocked customer and one unlocked dish are enabled; it mirrors
    /// whether the start button takes input.
    /// </summary>
    public bool isValid { get; private set; } = true;

    public IntVariable restaurantIndex => SingletonSO<EndlessSettings>.I.restaurantIndex;
    public LevelProgression endlessProgression => SingletonSO<EndlessSettings>.I.endlessProgression;
    public LevelType endlessLevelType => SingletonSO<EndlessSettings>.I.endlessLevelType;
    public Dictionary<string, bool> enabledCustomers => SingletonSO<EndlessSettings>.I.enabledCustomers;
    public Dictionary<string, int> enabledUpgrades => SingletonSO<EndlessSettings>.I.enabledUpgrades;
    public Dictionary<string, bool> enabledDishes => SingletonSO<EndlessSettings>.I.enabledDishes;

    private void Start()
    {
        // The array is captured by the listeners below, so rows activated or deactivated after
        // Start are not picked up.
        var activeOptions = options.Where(x => x.gameObject.activeSelf).ToArray();

        for (var i = 0; i < activeOptions.Length; i++)
        {
            // Copy of the loop counter so each closure keeps its own row position.
            var index = i;
            
            // When a row becomes highlighted, every row's button key is cleared. Only the direct
            // neighbours then get Up and Down keys, so the arrow keys always move one row from the
            // current one. For example, highlighting row 1 of 3 gives row 0 UpArrow and row 2
            // DownArrow.
            activeOptions[i].onHighlighted.AddListener(b =>
            {
                if (!b) return;
                
                foreach (var option in activeOptions)
                {
                    option.SetButtonKeyEnabled(false);
                }
                
                if (index > 0)
                {
                    activeOptions[index - 1].SetButtonKey(Key.UpArrow);
                    activeOptions[index - 1].Highlight(false);
                }

                if (index < activeOptions.Length - 1)
                {
                    activeOptions[index + 1].SetButtonKey(Key.DownArrow);
                    activeOptions[index + 1].Highlight(false);
                }
            });
        }
        
        // Highlights the first active row and unhighlights the rest, which also fires the
        // navigation listener above for row 0.
        for (var i = 0; i < activeOptions.Length; i++)
        {
            activeOptions[i].Highlight(i == 0);
        }
        
        nextButton.OnKeyReleased.AddListener(()=>
        {
            // Clamped to the last restaurant. With 3 progressions and index 2, the value 3 clamps
            // back to 2.
            restaurantIndex.Value = Mathf.Clamp(restaurantIndex.Value + 1, 0, restaurant.levelProgressions.Count - 1);
            OnRestaurantSelected();
        });

        prevButton.OnKeyReleased.AddListener(()=>
        {
            restaurantIndex.Value = Mathf.Clamp(restaurantIndex.Value - 1, 0, restaurant.levelProgressions.Count - 1);
            OnRestaurantSelected();
        });
        
        startEndless.OnTriggered.AddListener(_ => StartEndless());
        
        // OnEnable has already run once before Start in Unity's order, so this second call
        // refreshes the layout now that the listeners are attached.
        OnRestaurantSelected();
    }

    private void OnEnable()
    {
        OnRestaurantSelected();
    }

    private void OnDisable()
    {
        // Flushes PlayerPrefs and asks the save manager to save whenever the screen is hidden.
        PlayerPrefs.Save();
        SingletonSO<SavingManager>.I.Save();
    }

    private void OnDestroy()
    {
        nextButton.OnKeyReleased.RemoveAllListeners();
        prevButton.OnKeyReleased.RemoveAllListeners();
        startEndless.OnTriggered.RemoveAllListeners();
    }

    private void OnRestaurantSelected() {
        // The book image comes from the endless level type, not from the restaurant at
        // restaurantIndex.
        restaurantBookImage.sprite = endlessLevelType.bookImage;
        
        bool prevRestaurantValid = (restaurantIndex.Value - 1) >= 0;
        LevelProgression nextLevelProgression = null;
        
        // An index past the end of the list throws, and that is treated as having no next
        // restaurant.
        try {
            nextLevelProgression = restaurant.levelProgressions[restaurantIndex.Value + 1];
        }
        catch (ArgumentOutOfRangeException) {
            nextLevelProgression = null;
        }
        
        // Next is enabled only if a following restaurant exists and reports something available;
        // Prev only needs the index to be above 0.
        nextButton.SetReceiveInput(nextLevelProgression != null && nextLevelProgression.IsAnyAvailable());
        prevButton.SetReceiveInput(prevRestaurantValid);

        // Four items per page, rounded up: 9 unlocked dishes give ceil(2.25) = 3 pages.
        var pageCount = Mathf.CeilToInt(dishes.Count / 4.0f);
        pageControl.totalPage = pageCount;
        
        // Listeners are cleared before adding, because this method runs repeatedly and would
        // otherwise stack duplicate handlers.
        pageControl.applyChanged.RemoveAllListeners();
        pageControl.applyChanged.AddListener(ShowDishGroup);

        var customerPageCount = Mathf.CeilToInt(customerTypes.Count / 4.0f);
        customerPageControl.totalPage = customerPageCount;
        
        customerPageControl.applyChanged.RemoveAllListeners();
        customerPageControl.applyChanged.AddListener(ShowCustomerGroup);

        var upgradePageCount = Mathf.CeilToInt(upgrades.Count / 4.0f);
        upgradePageControl.totalPage = upgradePageCount;
        
        upgradePageControl.applyChanged.RemoveAllListeners();
        upgradePageControl.applyChanged.AddListener(ShowUpgradeGroup);

        // Reading dishes and customerTypes above has already written locked items as disabled, so
        // validity is checked against that updated state.
        UpdateEndlessLevelValid();
    }

    private void ShowUpgradeGroup(int page)
    {
        for (var i = 0; i < upgradeGroupUis.Length; i++)
        {
            // Slot i on a page shows item page*4+i. Page 2, slot 1 shows item 9. Slots past the
            // end of the list, or any slot on a negative page, are hidden.
            var index = page * 4 + i;
            var outOfList = index >= upgrades.Count || page < 0;
            var groupUI = upgradeGroupUis[i];
            
            if (outOfList)
            {
                groupUI.gameObject.SetActive(false);
                continue;
            }
            
            var upgrade = upgrades[index];
            var sprite = upgrade.upgradeSprite;
            // An upgrade with no stored entry starts at level 0.
            var value = enabledUpgrades.GetValueOrDefault(upgrade.name, 0);
        
            groupUI.Setup(
                sprite, 
                upgrade.upgradeCosts.Count,
                value,
                upgrade.upgradeButton, whichUpgrade =>
                {
                    // The chosen upgrade level is stored by upgrade name. Upgrades do not affect
                    // isValid, but validity is rechecked anyway.
                    enabledUpgrades[upgrade.name] = whichUpgrade;
                    UpdateEndlessLevelValid();
                });
        }
    }

    private void ShowDishGroup(int page)
    {
        for (var i = 0; i < dishGroupUis.Length; i++)
        {
            var index = page * 4 + i;
            var outOfList = index >= dishes.Count || page < 0;
            var groupUI = dishGroupUis[i];
            
            if (outOfList)
            {
                groupUI.gameObject.SetActive(false);
                continue;
            }

            var dish = dishes[index];
            var sprite = dish.sprite;

            // A dish with no stored entry counts as enabled.
            var value = enabledDishes.GetValueOrDefault(dish.name, true);
            
            groupUI.Setup(sprite,value, dish.button, isEnable =>
            {
                enabledDishes[dish.name] = isEnable;
                UpdateEndlessLevelValid();
            });
        }
    }

    private void ShowCustomerGroup(int page)
    {
        for (var i = 0; i < customerGroups.Length; i++)
        {
            var index = page * 4 + i;
            var outOfList = index >= customerTypes.Count || page < 0;
            var groupUI = customerGroups[i];
            
            if (outOfList)
            {
                groupUI.gameObject.SetActive(false);
                continue;
            }
            
            var customer = customerTypes[index];
            // Uses the first sprite of the customer type as its icon.
            var sprite = customer.sprites[0];

            var value = enabledCustomers.GetValueOrDefault(customer.name, true);
            
            groupUI.Setup(sprite, value, customer.button, isEnable =>
            {
                enabledCustomers[customer.name] = isEnable;
                UpdateEndlessLevelValid();
            });
        }
    }

    private void StartEndless()
    {
        // The endless progression is set as current, and the menu state is written to the global
        // blackboard, before the level is loaded.
        SingletonSO<GlobalRef>.I.CurrentProgression = endlessProgression;
        
        GlobalBlackboard.Find("global").SetVariableValue("menuState", UIMenuState.Endless);
        
        SingletonSO<GlobalRef>.I.PlayLevel(SingletonSO<EndlessSettings>.I.GetEndlessLevel(), null);
    }

    private void UpdateEndlessLevelValid()
    {
        // Entries missing from the dictionaries count as enabled, matching the defaults the group
        // UIs display.
        var customerValid = customerTypes.Any(customerType => enabledCustomers.GetValueOrDefault(customerType.name, true));
        var dishValid = dishes.Any(dish => enabledDishes.GetValueOrDefault(dish.name, true));

        isValid = customerValid && dishValid;

        // The start button is forced fully on or fully off rather than left to its own input
        // behaviour.
        startEndless.receiveInputController.SetSame(isValid ? BoolController.Behaviour.AlwaysTrue : BoolController.Behaviour.AlwaysFalse);
    }

    private bool ContentUnlocked(string guid)
    {
        return SingletonSO<SavingManager>.I.saveData.IsContentUnlocked(guid);
    }
}
