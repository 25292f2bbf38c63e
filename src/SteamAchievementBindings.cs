/*
 * Turns gameplay events and saved progress into stat values and achievement events. In production
 * builds, Awake subscribes handlers to the event bus, to two global value-change callbacks and to
 * the save-load and stats-received hooks; OnDestroy removes the bus bindings and both hooks.
 * Counters are written into IntVariable assets, and each achievement is signalled by raising its
 * VoidEvent. Achievements that depend on saved progress are re-checked in CheckFromState at Start,
 * after a save loads and when user stats arrive, and a subset is re-checked as related events
 * fire. The pacifist flag is the only state kept between events.
 */
using System.Linq;
using Core.LevelManagement;
using RS.Util;
using Siccity.SerializableCallback;
using UnityAtoms.BaseAtoms;
using UnityEngine;

public class SteamAchievementBindings : MonoBehaviour
{
    private EventBinding<WordTypedEvent> _wordTypedBinding;
    private EventBinding<ShiftEndedEvent> _shiftEndedBinding;
    private EventBinding<DishPreparedEvent> _dishPreparedBinding;
    private EventBinding<CustomerServedEvent> _dishServedBinding;
    private EventBinding<UpgradeFinishEvent> _upgradePurchasedBinding;
    private EventBinding<SideQuestCompleteEvent> _sideQuestCompleteBinding;
    private EventBinding<LevelChangedEvent> _levelChangedBinding;
    private EventBinding<LevelEndedEvent> _levelEndedBinding;

    /// <summary>
    /// Compared with &gt;= against each level's best accuracy, so a level at exactly 0.9 counts.
    /// </summary>
    [SerializeField] private float accuracyThreshold = 0.9f;
    /// <summary>
    /// Sales must be strictly above this, so a score of exactly 1000 does not qualify.
    /// </summary>
    [SerializeField] private int endlessScoreThreshold = 1000;

    public CustomerTypeSO seniorCustomer;
    public CustomerTypeSO[] allType;

    public DishGroup pizza;
    public DishGroup noodle;
    public DishGroup taco;
    public DishGroup donburi;
    public DishGroup bbq;
    public DishGroup indomie;

    //stats
    public FinalNode[] allDish;
    public IntVariable wordTyped;
    public IntVariable chapter1Star;
    public IntVariable chapter2Star;
    public IntVariable chapter3Star;
    public IntVariable chapter4Star;
    public IntVariable chapter5Star;
    public IntVariable chapter6Star;
    public IntVariable allStars;
    public IntVariable allStarsHard;
    public IntVariable dishCooked;
    public IntVariable pizzaServed;
    public IntVariable noodleServed;
    public IntVariable tacoServed;
    public IntVariable donburiServed;
    public IntVariable bbqServed;
    public IntVariable indomieServed;

    //achievements
    public VoidEvent firstPerfect;
    public VoidEvent firstUpgrade;
    public VoidEvent completeUpgrade;
    public VoidEvent keyboardWarrior;
    public VoidEvent meanChef;
    public VoidEvent afterHours;
    public VoidEvent peopleFavorite;
    public VoidEvent gourmetChef;
    public VoidEvent pacifistRun;
    public VoidEvent neverEndingFeast;
    public VoidEvent noTaskLeftBehind;
    public VoidEvent[] restaurantComplete;

    /// <summary>
    /// Set at level change and cleared by rat kills while customers are present; read when the
    /// shift ends.
    /// </summary>
    private bool _isPacifist;

    private void Awake()
    {
        // Outside production nothing is subscribed, so no handler below runs from gameplay events.
        if (!SingletonSO<GlobalRef>.I.IsProduction.Value)
            return;

        SingletonSO<GlobalRef>.I.totalSales.Changed.Register(OnSalesChanged);
        SingletonSO<GlobalRef>.I.ratKilled.Changed.Register(OnRatKilled);

        _wordTypedBinding = new EventBinding<WordTypedEvent>(() => wordTyped.Value++);

        _shiftEndedBinding = new EventBinding<ShiftEndedEvent>(OnShiftEnded);
        _dishPreparedBinding = new EventBinding<DishPreparedEvent>(OnDishPrepared);
        _dishServedBinding = new EventBinding<CustomerServedEvent>(OnDishServed);

        _upgradePurchasedBinding = new EventBinding<UpgradeFinishEvent>(OnUpgradePurchased);
        _sideQuestCompleteBinding = new EventBinding<SideQuestCompleteEvent>(OnSideQuestCompleted);

        _levelChangedBinding = new EventBinding<LevelChangedEvent>(OnLevelChanged);
        _levelEndedBinding = new EventBinding<LevelEndedEvent>(OnLevelEnded);

        EventBus<WordTypedEvent>.Register(_wordTypedBinding);

        EventBus<ShiftEndedEvent>.Register(_shiftEndedBinding);
        EventBus<DishPreparedEvent>.Register(_dishPreparedBinding);
        EventBus<CustomerServedEvent>.Register(_dishServedBinding);

        EventBus<UpgradeFinishEvent>.Register(_upgradePurchasedBinding);
        EventBus<SideQuestCompleteEvent>.Register(_sideQuestCompleteBinding);

        EventBus<LevelChangedEvent>.Register(_levelChangedBinding);
        EventBus<LevelEndedEvent>.Register(_levelEndedBinding);

        SingletonSO<SavingManager>.I.OnAfterLoad.AddListener(OnLoadSaveFile);
        SingletonMB<SteamStatsAchievements>.I.OnUserStatsReceivedEvent.AddListener(OnUserStatsReceivedEvent);
    }

    private void OnDestroy()
    {
        EventBus<WordTypedEvent>.Deregister(_wordTypedBinding);

        EventBus<ShiftEndedEvent>.Deregister(_shiftEndedBinding);
        EventBus<DishPreparedEvent>.Deregister(_dishPreparedBinding);
        EventBus<CustomerServedEvent>.Deregister(_dishServedBinding);

        EventBus<UpgradeFinishEvent>.Deregister(_upgradePurchasedBinding);
        EventBus<SideQuestCompleteEvent>.Deregister(_sideQuestCompleteBinding);

        EventBus<LevelChangedEvent>.Deregister(_levelChangedBinding);
        EventBus<LevelEndedEvent>.Deregister(_levelEndedBinding);

        SingletonSO<SavingManager>.I.OnAfterLoad.RemoveListener(OnLoadSaveFile);
        SingletonMB<SteamStatsAchievements>.I.OnUserStatsReceivedEvent.RemoveListener(OnUserStatsReceivedEvent);
    }

    private void Start()
    {
        CheckFromState();
    }

    private void OnLoadSaveFile()
    {
        CheckFromState();
    }

    private void OnUserStatsReceivedEvent()
    {
        CheckFromState();
    }

    /// <summary>
    /// Runs every check that reads only saved or global progress, so re-running it after a load or
    /// stats refresh raises whatever is already earned.
    /// </summary>
    private void CheckFromState()
    {
        CheckUpgradeAchievement();
        CheckSideQuestAchievement();
        CheckGourmetChef();
        CheckPeopleFavorite();
        CheckKeyboardWarrior();
        CheckFirstPerfect();
        CheckRestaurantCompleteAndStars();
    }

    private void OnUpgradePurchased(UpgradeFinishEvent obj)
    {
        CheckUpgradeAchievement();
        // Raised on every purchase, not only the first.
        firstUpgrade.Raise();
    }

    /// <summary>
    /// Adds one to the total and to at most one group counter; the first matching group wins, and a
    /// dish in none of the six groups only adds to dishCooked.
    /// </summary>
    private void OnDishPrepared(DishPreparedEvent obj)
    {
        dishCooked.Value++;
        if (obj.Dish.group == pizza)
        {
            pizzaServed.Value++;
        }
        else if (obj.Dish.group == noodle)
        {
            noodleServed.Value++;
        }
        else if (obj.Dish.group == taco)
        {
            tacoServed.Value++;
        }
        else if (obj.Dish.group == donburi)
        {
            donburiServed.Value++;
        }
        else if (obj.Dish.group == bbq)
        {
            bbqServed.Value++;
        }
        else if (obj.Dish.group == indomie)
        {
            indomieServed.Value++;
        }
    }

    private void CheckGourmetChef()
    {
        // Keeps the dishes whose saved served count is above zero; the achievement needs every
        // dish in allDish kept, and an empty allDish gives 0 == 0 and raises it.
        var allValid = allDish.Where(x => SingletonSO<SavingManager>.I.saveData.GetDishServed(x) > 0);
        if (allDish.Length == allValid.Count())
        {
            gourmetChef.Raise();
        }
    }

    private void CheckPeopleFavorite()
    {
        var customerTypeGuids = allType.Select(x => x.Guid);
        var servedEntries = SingletonSO<SavingManager>.I.saveData.UnlockedWikis
            .Where(x => x.StartsWith("served:"));

        // Only the counts are compared, not which types match: with 5 customer types and 5
        // "served:" wiki entries it raises.
        if (customerTypeGuids.Count() == servedEntries.Count())
        {
            peopleFavorite.Raise();
        }
    }

    private void OnDishServed(CustomerServedEvent obj)
    {
        // A senior customer served with at most one heart raises meanChef.
        if (obj.Customer.customerType == seniorCustomer && obj.HeartCount <= 1)
        {
            meanChef.Raise();
        }

        // Records each dish before the checks below, so they see the dish just served.
        foreach (var dish in obj.Dish)
        {
            SingletonSO<SavingManager>.I.saveData.AddDishServed(dish);
        }

        var maxTime = SingletonSO<GlobalRef>.I.shiftDuration.Value;
        var currTime = SingletonSO<GlobalRef>.I.timeElapsed.Value;
        // Needs both a low heart count and a serve at or past the shift duration.
        if (obj.HeartCount <= 1 && currTime >= maxTime)
        {
            afterHours.Raise();
        }

        CheckGourmetChef();
        CheckPeopleFavorite();
    }

    private void OnShiftEnded(ShiftEndedEvent obj)
    {
        // The flag is still true only if the level allowed the mouse and no rat was killed while
        // customers were present.
        if (_isPacifist)
        {
            pacifistRun.Raise();
        }
    }

    private void OnSideQuestCompleted(SideQuestCompleteEvent obj)
    {
        // Only stores the quest; noTaskLeftBehind is re-checked when a level ends.
        SingletonSO<SavingManager>.I.saveData.AddSideQuestDone(obj.SideQuest);
    }

    private void OnSalesChanged(int score)
    {
        // Sales can change with no level loaded, so the level is checked for null before its
        // endless flag is read.
        if (SingletonSO<GlobalRef>.I.CurrentLevel == null)
            return;

        if (SingletonSO<GlobalRef>.I.CurrentLevel.isEndless && score > endlessScoreThreshold)
        {
            neverEndingFeast.Raise();
        }
    }

    private void OnRatKilled(int ratsKilled)
    {
        if (SingletonMB<RestaurantManager>.EI == null)
            return;

        // Killing rats with no customer groups present keeps the pacifist run alive.
        if (SingletonMB<RestaurantManager>.I.CustomerGroupCount > 0)
        {
            _isPacifist = false;
        }
    }

    private void OnLevelChanged()
    {
        // Null or endless levels leave the flag as it was.
        if (SingletonSO<GlobalRef>.I.CurrentLevel == null ||
            SingletonSO<GlobalRef>.I.CurrentLevel.isEndless)
            return;

        // A level with the mouse disabled can never earn pacifistRun.
        _isPacifist = SingletonSO<GlobalRef>.I.CurrentLevel.enableMouse;
    }

    private void CheckKeyboardWarrior()
    {
        foreach (var progression in SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions)
        {
            // The first restaurant with any qualifying level raises the event, and the loop stops
            // there.
            if (progression.progressions.Any(level => level.CurrentBestAccuracy >= accuracyThreshold))
            {
                keyboardWarrior.Raise();
                return;
            }
        }
    }

    private void CheckFirstPerfect()
    {
        if (SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions
            .Any(p => p.progressions.Any(level => level.BestStarObtained == 3)))
        {
            firstPerfect.Raise();
        }
    }

    private void CheckRestaurantCompleteAndStars()
    {
        var all = SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions;
        var chapterStars = new[]
            { chapter1Star, chapter2Star, chapter3Star, chapter4Star, chapter5Star, chapter6Star }.ToList();

        // Index i is shared by restaurantComplete and chapterStars, so there can be at most six
        // restaurants and restaurantComplete needs an entry for each; chapter variables past the
        // restaurant count keep their old values.
        for (var i = 0; i < all.Count; i++)
        {
            var restaurant = all[i];
            if (restaurant.IsFinished())
            {
                restaurantComplete[i].Raise();
            }

            // Side-quest stars are left out of the chapter totals.
            chapterStars[i].Value = restaurant.SumAllBestStarObtainedWithoutSideQuest();
        }

        // Sums all six chapter variables, including any not written above.
        allStars.Value = chapterStars.Sum(chapterStar => chapterStar.Value);
        // Counts only best stars at VeryHard difficulty, across every level of every restaurant.
        allStarsHard.Value = all.Sum(restaurant =>
            restaurant.progressions.Sum(level => level.levelData.GetBestStarObtained(LevelDifficulty.VeryHard)));
    }

    private void OnLevelEnded(LevelEndedEvent obj)
    {
        // A finished level can change accuracy, stars, completion and side quests, so those checks
        // re-run here.
        CheckKeyboardWarrior();
        CheckFirstPerfect();
        CheckRestaurantCompleteAndStars();
        CheckSideQuestAchievement();
    }

    private void CheckUpgradeAchievement()
    {
        foreach (var progression in SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions)
        {
            // One restaurant with every upgrade at story max is enough; a restaurant with no
            // upgrades also passes All.
            if (progression.levelType.upgradeData.upgrades.All(x => x.IsStoryMaxUpgrade()))
            {
                completeUpgrade.Raise();
                return;
            }
        }
    }

    private void CheckSideQuestAchievement()
    {
        // Needs the best side-quest result in every level of every restaurant.
        var allLevelIsBestSideQuestComplete =
            SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions.All(lp => lp.progressions.All(
                level => level.BestSideQuestCompleted));
        if (allLevelIsBestSideQuestComplete)
        {
            noTaskLeftBehind.Raise();
        }
    }
}
