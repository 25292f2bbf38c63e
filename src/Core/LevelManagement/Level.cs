/*
 * Describes one playable level as an asset: its dishes, customers, waves, score goals and a view
 * onto its saved results. SetupWave builds the automatic waves, either from the level type's
 * curves at the level's place in its progression or from the endless settings. It then gives every
 * wave a seed drawn from Seed and derives Goals and MaxGoal from the waves' maximum scores. Goals,
 * MaxGoal and the customer list call SetupWave themselves the first time the save record is not
 * marked as set up. Dishes are drawn by weight, scaled per group. The nested LevelData stores the
 * last run and per-difficulty bests, and converts between sales and star progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;
using I2.Loc;

namespace Core.LevelManagement
{
    [CreateAssetMenu(fileName = "New Level", menuName = "Level Management/Level")]
    public class Level : ScriptableObject
    {
        /// <summary>
        /// Supplies the dish list, scriptable objects and rate/count curves used by OnValidate and
        /// SetupAutoWave; endless setup overwrites it with the chosen restaurant's type.
        /// </summary>
        public LevelType levelType;
        /// <summary>
        /// Makes SetupWave take the endless branch instead of the progression-driven one.
        /// </summary>
        public bool isEndless;
        /// <summary>
        /// Seeds the Random in SetupWave, so the same seed and the same wave list reproduce the
        /// same per-wave seeds on every setup.
        /// </summary>
        [SerializeField] private int _Seed;
        /// <summary>
        /// Read from GameBalance on every access; its zero-based value selects the tier slot that
        /// the Set* calls update.
        /// </summary>
        private LevelDifficulty difficulty => SingletonSO<GameBalance>.I.difficulty.Value;

        public LocalizedString title;
        public LocalizedString description;
        public Sprite image;
        public Sprite image2;
        public CharacterSO chef;

        public InkleTranslated storyInk;
        public SideQuest sideQuest;
        /// <summary>
        /// Only PopulateWaveData fills this, from the customer waves in allWaves order.
        /// </summary>
        public List<WaveData> waveData { get; private set; } = new();
        /// <summary>
        /// Built without a seed, so its sequence does not follow Seed the way wave setup does.
        /// </summary>
        public System.Random RNG { get; private set; } = new();

        /// <summary>
        /// When true, the non-endless setup adds an infinite mouse wave; endless setup replaces it
        /// with the enableRat setting.
        /// </summary>
        public bool enableMouse = true;
        /// <summary>
        /// Both automatic customer waves receive this same list instance as their customerTypes.
        /// </summary>
        public List<CustomerTypeWeight> customerTypeWeights = new();
        public bool showResultBeforeOutro = false;

        /// <summary>
        /// Looked up again in the save data on every access; every Temp and Best property below
        /// reads through it.
        /// </summary>
        public LevelData levelData => SingletonSO<SavingManager>.I.saveData.GetLevelData(this);

        /// <summary>
        /// Last-run values, all derived inside LevelData from the stored TempStarProgress, side
        /// quest flag and accuracy.
        /// </summary>
        public int TempSaleReached => levelData.TempSaleReached;
        public bool TempSideQuestCompleted => levelData.TempSideQuestCompleted;
        public float TempProgress => levelData.TempProgress;
        public float TempStarProgress => levelData.TempStarProgress;
        public int TempStarObtained => levelData.TempStarObtained;
        public int TempStarObtainedWithSideQuest => levelData.TempStarObtainedWithSideQuest;
        public float TempAccuracy => levelData.TempAccuracy;

        /// <summary>
        /// Bests taken over the current difficulty's tier and every tier from there up to VeryHard.
        /// </summary>
        public int CurrentBestSaleReached => levelData.CurrentBestSaleReached;
        public bool CurrentBestSideQuestCompleted => levelData.CurrentBestSideQuestCompleted;
        public float CurrentBestProgress => levelData.CurrentBestProgress;
        public float CurrentBestStarProgress => levelData.CurrentBestStarProgress;
        public int CurrentBestStarObtained => levelData.CurrentBestStarObtained;
        public int CurrentBestStarObtainedWithSideQuest => levelData.CurrentBestStarObtainedWithSideQuest;
        public float CurrentBestAccuracy => levelData.CurrentBestAccuracy;

        /// <summary>
        /// Bests taken from VeryEasy's tier up, which covers all five tiers.
        /// </summary>
        public int BestSaleReached => levelData.BestSaleReached;
        public bool BestSideQuestCompleted => levelData.BestSideQuestCompleted;
        public float BestProgress => levelData.BestProgress;
        public float BestStarProgress => levelData.BestStarProgress;
        public int BestStarObtained => levelData.BestStarObtained;
        public int BestStarObtainedWithSideQuest => levelData.BestStarObtainedWithSideQuest;
        public float BestAccuracy => levelData.BestAccuracy;

        /// <summary>
        /// The three thresholds, Bad, Good and Perfect, produced by SetGoalAuto.
        /// </summary>
        public List<int> Goals
        {
            get
            {
                // Lazy setup: the first read after the save record is loaded or created builds the
                // waves and goals.
                if (!levelData.IsWaveSet)
                    SetupWave();

                return levelData.Goals;
            }
            set
            {
                // Writes into the saved list in place. The value must be a different list, because
                // Clear runs before AddRange.
                levelData.Goals.Clear();
                levelData.Goals.AddRange(value);
            }
        }

        /// <summary>
        /// The highest reachable score: all customer waves' maxScore plus the side quest bonus.
        /// </summary>
        public int MaxGoal
        {
            get
            {
                if (!levelData.IsWaveSet)
                    SetupWave();

                return levelData.MaxGoal;
            }
            set
            {
                levelData.MaxGoal = value;
            }
        }

        /// <summary>
        /// Collects the WaveData of each customer wave, automatic ones first. Outside play mode the
        /// waves are rebuilt first so the list reflects the current settings.
        /// </summary>
        private void PopulateWaveData()
        {
            if (!Application.isPlaying)
            {
                SetupWave();
            }

            waveData = new List<WaveData>();
            foreach (var wave in allWaves)
            {
                if (wave is WaveSpawnCustomer waveSpawnCustomer)
                {
                    waveData.AddRange(waveSpawnCustomer.waveData);
                }
            }
        }

        public int Seed
        {
            get => _Seed;
            set => _Seed = value;
        }

        /// <summary>
        /// Each call draws a new non-negative seed from a fresh Random; the waves only change on
        /// the next SetupWave.
        /// </summary>
        public void GenerateSeed()
        {
            Seed = new System.Random().Next();
        }

        /// <summary>
        /// Authored waves are stored by managed reference, so each element keeps its concrete IWave
        /// type.
        /// </summary>
        [SerializeReference] public List<IWave> waves = new();

        /// <summary>
        /// Built at runtime by SetupWave and not serialized. allWaves is lazy, so each enumeration
        /// sees the lists' current contents, automatic waves first.
        /// </summary>
        private List<IWave> autoWaves = new();
        private IEnumerable<IWave> allWaves => autoWaves.Concat(waves);

        // Lookup
        static Dictionary<string, Level> _globalLookup;

        /// <summary>
        /// Loads every Level asset under any Resources folder on the first call and caches them by
        /// asset name. With duplicate names the first one loaded is kept. Later calls return the
        /// cache without reloading.
        /// </summary>
        public static IEnumerable<Level> GetLevels()
        {
            if (_globalLookup != null)
                return _globalLookup.Values;

            _globalLookup = new Dictionary<string, Level>();
            var levels = Resources.LoadAll<Level>("");

            foreach (var level in levels)
                if (!_globalLookup.ContainsKey(level.name))
                    _globalLookup[level.name] = level;

            return _globalLookup.Values;
        }

        /// <summary>
        /// Order matters: the sale sets TempStarProgress, and the side quest and accuracy bests are
        /// only raised when that progress counts as winning.
        /// </summary>
        public void SetTempResult(int saleReached, bool sideQuestCompleted, float accuracy)
        {
            SetTempSaleReached(saleReached);
            SetTempSideQuestCompleted(sideQuestCompleted);
            SetTempAccuracy(accuracy);
        }

        public void SetTempSaleReached(int saleReached)
        {
            levelData.SetTempSaleReached(saleReached, difficulty);
        }

        public void SetTempSideQuestCompleted(bool sideQuestCompleted)
        {
            levelData.SetTempSideQuestCompleted(sideQuestCompleted, difficulty);
        }


        public void SetTempAccuracy(float accuracy)
        {
            levelData.SetTempAccuracy(accuracy, difficulty);
        }

        public bool IsTempWinning()
        {
            return levelData.IsTempWinning();
        }

        public bool IsCurrentBestWinning()
        {
            return levelData.IsCurrentBestWinning();
        }

        public bool IsBestWinning()
        {
            return levelData.IsBestWinning();
        }

        /// <summary>
        /// Keeps the same order as SetTempResult. A level without a side quest reports it as
        /// completed.
        /// </summary>
        public void UpdateTempResult()
        {
            SetTempSaleReached(SingletonSO<GlobalRef>.I.totalSales.Value);
            SetTempSideQuestCompleted(sideQuest == null || sideQuest.status == SideQuest.Status.SUCCESS);
            SetTempAccuracy(SingletonSO<GlobalRef>.I.accuracy.Value);
        }

        /// <summary>
        /// The Bad threshold; reading Goals may trigger SetupWave.
        /// </summary>
        public int GetMinGoal() => Goals[0];

        /// <summary>
        /// Example: customer maxScore sum 100 and side quest bonus 20 give Bad round(40/5)*5 = 40,
        /// Good round(80/5)*5 = 80, Perfect round(100/5)*5 = 100 and MaxGoal 120. Each threshold is
        /// rounded to a multiple of 5, and Bad ignores the side quest. Mathf.RoundToInt sends exact
        /// halves to the even integer.
        /// </summary>
        public void SetGoalAuto()
        {
            int customerScore = 0;
            foreach (var wave in allWaves)
            {
                if (wave is WaveSpawnCustomer waveSpawnCustomer)
                {
                    customerScore += waveSpawnCustomer.maxScore;
                }
            }

            int sideQuestScore = sideQuest?.maxBonusScore ?? 0;

            Goals = new()
            {
                // Bad
                Mathf.RoundToInt((customerScore * 0.4f) / 5) * 5,

                // Good
                Mathf.RoundToInt((customerScore * 0.6f + sideQuestScore) / 5) * 5,

                // Perfect
                Mathf.RoundToInt((customerScore * 0.8f + sideQuestScore) / 5) * 5,
            };

            MaxGoal = customerScore + sideQuestScore;
        }

        #region Dish Weight

        /// <summary>
        /// Marks whether a dish from the level type is offered in this level.
        /// </summary>
        [Serializable]
        public class DishToggle
        {
            public FinalNode dish;
            public bool enable;
        }

        /// <summary>
        /// Marks whether a scriptable object from the level type counts as active for
        /// IsObjectActive.
        /// </summary>
        [Serializable]
        public class SOKey
        {
            public ScriptableObject key;
            public bool enable;
        }

        /// <summary>
        /// Per-dish weight used when drawing dishes.
        /// </summary>
        [Serializable]
        public class DishWeight
        {
            public FinalNode dish;
            public float weight;
        }

        /// <summary>
        /// Per-group weight, spread over the group's dishes by GetGroupWeightPerCount.
        /// </summary>
        [Serializable]
        public class GroupWeight
        {
            public DishGroup group;
            public float weight;
        }


        /// <summary>
        /// Source of GetAllPossibleDish. Only enabled entries matter, and OnValidate rebuilds the
        /// list from the level type.
        /// </summary>
        public List<DishToggle> dishToggles = new();
        /// <summary>
        /// Snapshot of the used item nodes, refreshed by OnValidate.
        /// </summary>
        private List<ItemNode> usedItemNodes = new();
        public List<SOKey> soKeys = new();
        public List<GroupWeight> groupWeights = new();
        public List<DishWeight> dishWeights = new();

        /// <summary>
        /// Rebuilds four lists in order, each from the level type or from the list rebuilt before
        /// it. Previous flags and weights are kept where the key matches, and entries no longer
        /// present are dropped. Group and dish weights depend on the toggles rebuilt first. Unity
        /// calls this in the editor; endless setup also calls it directly.
        /// </summary>
        public void OnValidate()
        {
            // Unity's object bool: with no level type assigned, every list is left as it is.
            if (levelType)
            {
                var dishes = levelType.GetAllPossibleDish();
                {
                    var dishKeys = new List<DishToggle>();
                    foreach (var dish in dishes)
                    {
                        if (dish == null)
                            continue;
                        // A dish keeps its flag only if an old entry for it was enabled, so newly
                        // added dishes start disabled.
                        dishKeys.Add(new()
                        {
                            dish = dish,
                            enable = dishToggles.Any(dishToggle => dishToggle.dish == dish && dishToggle.enable)
                        });
                    }

                    dishToggles = dishKeys;
                }

                usedItemNodes = GetUsedItemNodes().ToList();

                var sos = levelType.GetSOs();
                {
                    var soKeys = new List<SOKey>();
                    foreach (var so in sos)
                    {
                        if (so == null)
                            continue;
                        // Same carry-over as the dish toggles: new objects start disabled.
                        soKeys.Add(new()
                        {
                            key = so,
                            enable = this.soKeys.Any(sokey => sokey.key == so && sokey.enable)
                        });
                    }

                    this.soKeys = soKeys;
                }

                var groups = GetAllPossibleGroup();
                {
                    var groupWeights = new List<GroupWeight>();
                    foreach (var group in groups)
                    {
                        // Groups come from enabled dishes only; a group seen for the first time
                        // gets weight 1.
                        groupWeights.Add(new()
                        {
                            group = group,
                            weight = this.groupWeights.Find((groupWeight) => groupWeight.group == group)?.weight ?? 1
                        });
                    }

                    this.groupWeights = groupWeights;
                }

                var possibleDishes = GetAllPossibleDish();
                {
                    var dishWeights = new List<DishWeight>();
                    foreach (var dish in possibleDishes)
                    {
                        // One entry per enabled dish; a dish seen for the first time gets weight
                        // 1.
                        dishWeights.Add(new()
                        {
                            dish = dish,
                            weight = this.dishWeights.Find((dishWeight) => dishWeight.dish == dish)?.weight ?? 1
                        });
                    }

                    this.dishWeights = dishWeights;
                }
            }
        }

        /// <summary>
        /// Makes sure the waves exist, then flattens the customer types of every customer wave.
        /// Duplicates are kept: both automatic waves share one list, so each of its types appears
        /// twice.
        /// </summary>
        public List<CustomerTypeSO> GetAllPossibleCustomersFromWave()
        {
            if (!levelData.IsWaveSet)
                SetupWave();

            return allWaves.SelectMany(wave =>
            {
                if (wave is WaveSpawnCustomer waveSpawnCustomer)
                {
                    return waveSpawnCustomer.customerTypes.Select(ctw => ctw.value);
                }

                else return Enumerable.Empty<CustomerTypeSO>();
            }).ToList();
        }

        #endregion
        #region Wave Setup (Auto)

        /// <summary>
        /// Builds the dine-in and take-out customer waves, plus an optional mouse wave, from the
        /// level type's curves at this level's progression percentage.
        /// </summary>
        private void SetupAutoWave()
        {
            // Clear the autoWaves list before setting up the auto waves again.
            autoWaves.Clear();
            // A level found in no progression ends up with no automatic waves, only the authored
            // ones.
            if (!GetLevelProgression())
            {
                return;
            }

            // Position of this level within its progression; every curve below is evaluated at it.
            float currentPercentage = GetPercentage();
            {
                // Dine-In Waves
                WaveSpawnCustomer dineInWave = new()
                {
                    eatType = WaveSpawnCustomer.EatType.DineIn,
                    durationType = AbstractWaveDurationTrigger.DurationType.Finite,
                    finiteType = AbstractWaveDurationTrigger.FiniteType.StartCount,
                    triggerType = AbstractWaveDurationTrigger.TriggerType.Rate,
                    Rate = levelType.dineInRate.GetValue(currentPercentage),
                    Count = Mathf.RoundToInt(levelType.dineInCount.GetValue(currentPercentage)),
                    triggerOnStart = true,
                    triggerOnEnd = true,
                    customerTypes = customerTypeWeights
                };
                // Splits a fractional dish count into two weighted options. Example: 2.3 gives
                // count 2 with weight 0.7 and count 3 with weight 0.3, averaging 2.3. A whole
                // number like 2.0 leaves weight 0 on 3.
                float dineInDish = levelType.dineInDish.GetValue(currentPercentage);
                int dineInDishFloor = Mathf.FloorToInt(dineInDish);
                float dineInDishFraction = dineInDish - dineInDishFloor;
                dineInWave.customerCounts.Add(new()
                {
                    value = dineInDishFloor,
                    weight = 1 - dineInDishFraction
                });
                dineInWave.customerCounts.Add(new()
                {
                    value = dineInDishFloor + 1,
                    weight = dineInDishFraction
                });
                // Added before the take-out wave; this order fixes which seed each wave receives
                // in SetupWave.
                autoWaves.Add(dineInWave);


                // Take-Out Waves
                WaveSpawnCustomer takeOutWave = new()
                {
                    eatType = WaveSpawnCustomer.EatType.TakeOut,
                    durationType = AbstractWaveDurationTrigger.DurationType.Finite,
                    finiteType = AbstractWaveDurationTrigger.FiniteType.StartCount,
                    triggerType = AbstractWaveDurationTrigger.TriggerType.Rate,
                    Rate = levelType.takeOutRate.GetValue(currentPercentage),
                    Count = Mathf.RoundToInt(levelType.takeOutCount.GetValue(currentPercentage)),
                    triggerOnStart = true,
                    triggerOnEnd = true,
                    customerTypes = customerTypeWeights
                };
                // Same floor and fraction split as dine-in.
                float takeOutDish = levelType.takeOutDish.GetValue(currentPercentage);
                int takeOutDishFloor = Mathf.FloorToInt(takeOutDish);
                float takeOutDishFraction = takeOutDish - takeOutDishFloor;
                takeOutWave.customerCounts.Add(new()
                {
                    value = takeOutDishFloor,
                    weight = 1 - takeOutDishFraction
                });
                takeOutWave.customerCounts.Add(new()
                {
                    value = takeOutDishFloor + 1,
                    weight = takeOutDishFraction
                });
                autoWaves.Add(takeOutWave);

                // Centres the shorter wave inside the longer. Example: dine-in lasts 60 and
                // take-out 40, so dine-in starts at 0 and take-out at 10. Duration is read only
                // after Rate and Count are assigned.
                float duration = Mathf.Max(dineInWave.Duration, takeOutWave.Duration);
                dineInWave.StartTime = (duration - dineInWave.Duration) / 2;
                takeOutWave.StartTime = (duration - takeOutWave.Duration) / 2;

                // Added last among the automatic waves, so toggling it does not shift the customer
                // waves' seeds. It does shift the seeds of the authored waves after it.
                if (enableMouse)
                {
                    // Mouse Wave
                    WaveSpawnMouse mouseWave = new()
                    {
                        durationType = AbstractWaveDurationTrigger.DurationType.Infinite,
                        triggerType = AbstractWaveDurationTrigger.TriggerType.Rate,
                        Rate = levelType.mouseRate.GetValue(currentPercentage)
                    };
                    autoWaves.Add(mouseWave);
                }
            }
        }

        /// <summary>
        /// Builds endless waves from the EndlessSettings values. It overwrites this level's
        /// levelType, enableMouse, dishToggles and customerTypeWeights, then revalidates. It
        /// returns at once, without clearing, when the level is not endless.
        /// </summary>
        private void SetupAutoWaveEndless()
        {
            if (!isEndless) return;
            {
                autoWaves.Clear();
            }

            var restaurantIndex = SingletonSO<EndlessSettings>.I.restaurantIndex.Value;
            var maxCustomerGroup = SingletonSO<EndlessSettings>.I.maxCustomerGroup.Value;
            var maxDineInOrder = SingletonSO<EndlessSettings>.I.maxDineInOrder.Value;
            var maxTakeOutOrder = SingletonSO<EndlessSettings>.I.maxTakeOutOrder.Value;
            var globalSpeed = SingletonSO<EndlessSettings>.I.globalSpeed.Value;
            var wordLength = SingletonSO<EndlessSettings>.I.wordLength.Value;
            var customerSpawnRate = SingletonSO<EndlessSettings>.I.customerSpawnRate.Value;
            var ratSpawnRate = SingletonSO<EndlessSettings>.I.ratSpawnRate.Value;
            var enableRat = SingletonSO<EndlessSettings>.I.enableRat.Value;
            var enableCustomerPatience = SingletonSO<EndlessSettings>.I.enableCustomerPatience.Value;
            var enableMinigameTimer = SingletonSO<EndlessSettings>.I.enableMinigameTimer.Value;
            // restaurantIndex must index an existing progression, or the lookup throws.
            var levelProgression = SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions[restaurantIndex];
            var levelType = levelProgression.levelType;
            // A setting of 0 means no limit, so int.MaxValue is clamped to the type's maximum.
            // With a type maximum of 3: 0 gives 3, 5 gives 3, 2 gives 2, and negatives give 1.
            var dineInLimit = Mathf.Clamp(maxDineInOrder == 0 ? int.MaxValue : maxDineInOrder, 1, levelProgression.levelType.maxDineIn);
            var takeOutLimit = Mathf.Clamp(maxTakeOutOrder == 0 ? int.MaxValue : maxTakeOutOrder, 1, levelProgression.levelType.maxTakeOut);

            this.levelType = levelType;
            this.enableMouse = enableRat;
            var enabledDishes = new List<DishToggle>();
            foreach (var dish in levelType.GetAllPossibleDish())
            {
                if (dish == null)
                    continue;
                // Enabled unless the settings hold false for the dish's name; names absent from
                // the dictionary default to enabled.
                enabledDishes.Add(new()
                {
                    dish = dish,
                    enable = SingletonSO<EndlessSettings>.I.enabledDishes.GetValueOrDefault(dish.name, true)
                });
            }

            this.dishToggles = enabledDishes;
            var enabledCustomers = new List<CustomerTypeWeight>();
            foreach (var customer in SingletonSO<GlobalRef>.I.customerTypes)
            {
                if (customer == null)
                    continue;
                // Disabled customers are left out of the list entirely rather than given weight 0.
                bool enable = SingletonSO<EndlessSettings>.I.enabledCustomers.GetValueOrDefault(customer.name, true);
                if (enable)
                {
                    enabledCustomers.Add(new()
                    {
                        value = customer,
                        weight = 1
                    });
                }
            }

            this.customerTypeWeights = enabledCustomers;
            // Regenerates soKeys, group weights and dish weights from the new dish toggles,
            // keeping stored weights for dishes that match.
            OnValidate();

            // Dine-In Waves
            WaveSpawnCustomer dineInWave = new()
            {
                eatType = WaveSpawnCustomer.EatType.DineIn,
                durationType = AbstractWaveDurationTrigger.DurationType.Infinite,
                triggerType = AbstractWaveDurationTrigger.TriggerType.Rate,
                Rate = levelType.endlessDineInRate.GetValue(customerSpawnRate),
                maxCustomerGroup = maxCustomerGroup,
                customerTypes = enabledCustomers,
            };

            // The only count option, with weight 1, is the clamped limit.
            dineInWave.customerCounts.Add(new()
            {
                value = dineInLimit,
                weight = 1
            });
            autoWaves.Add(dineInWave);


            // Take-Out Waves
            WaveSpawnCustomer takeOutWave = new()
            {
                eatType = WaveSpawnCustomer.EatType.TakeOut,
                durationType = AbstractWaveDurationTrigger.DurationType.Infinite,
                triggerType = AbstractWaveDurationTrigger.TriggerType.Rate,
                Rate = levelType.endlessTakeOutRate.GetValue(customerSpawnRate),
                maxCustomerGroup = maxCustomerGroup,
                customerTypes = enabledCustomers,
            };

            takeOutWave.customerCounts.Add(new()
            {
                value = takeOutLimit,
                weight = 1
            });
            autoWaves.Add(takeOutWave);

            // Uses the same mouse curve as the non-endless setup, evaluated at the rat spawn-rate
            // setting.
            if (enableRat)
            {
                // Mouse Wave
                WaveSpawnMouse mouseWave = new()
                {
                    durationType = AbstractWaveDurationTrigger.DurationType.Infinite,
                    triggerType = AbstractWaveDurationTrigger.TriggerType.Rate,
                    Rate = levelType.mouseRate.GetValue(ratSpawnRate)
                };
                autoWaves.Add(mouseWave);
            }
        }

        #endregion

        /// <summary>
        /// Raises the flag first, so a Goals or MaxGoal read during setup does not start a second
        /// setup. Goals are computed last, from the waves just built.
        /// </summary>
        public void SetupWave()
        {
            levelData.IsWaveSet = true;
            if (!isEndless)
            {
                SetupAutoWave();
            }
            else
            {
                SetupAutoWaveEndless();
            }

            // A fresh Random from Seed on every call. Waves draw their seeds in allWaves order, so
            // adding, removing or reordering waves changes the seeds of every wave after the
            // change.
            var rng = new System.Random(Seed);
            foreach (var wave in allWaves)
            {
                wave.Setup(rng.Next(), this);
            }

            SetGoalAuto();
        }

        /// <summary>
        /// Forwards the current time to every wave, automatic ones first.
        /// </summary>
        public void TickWave(float currentTime)
        {
            foreach (var wave in allWaves)
            {
                wave.Tick(currentTime);
            }
        }

        /// <summary>
        /// The latest end time of any wave; with no waves at all, Max throws.
        /// </summary>
        public float GetEndTime()
        {
            return allWaves.Max(w => w.GetEndTime());
        }

        /// <summary>
        /// Smallest minimum food difficulty across customer waves; throws when there are none.
        /// </summary>
        public float GetCustomerMinFoodDifficulty()
        {
            return allWaves.Where(wave => wave is WaveSpawnCustomer).Cast<WaveSpawnCustomer>()
                .Min(wsc => wsc.GetCustomerMinFoodDifficulty());
        }

        /// <summary>
        /// Largest maximum food difficulty across customer waves; throws when there are none.
        /// </summary>
        public float GetCustomerMaxFoodDifficulty()
        {
            return allWaves.Where(wave => wave is WaveSpawnCustomer).Cast<WaveSpawnCustomer>()
                .Max(wsc => wsc.GetCustomerMaxFoodDifficulty());
        }

        /// <summary>
        /// Groups missing from groupWeights get 0, so all their dishes get weight 0.
        /// </summary>
        public float GetGroupWeight(DishGroup group)
        {
            return groupWeights.Find((groupWeight) => groupWeight.group == group)?.weight ?? 0;
        }

        /// <summary>
        /// Sums the weights of the enabled dishes in the group; dishes without a weight entry add
        /// 0.
        /// </summary>
        public float GetGroupTotalWeight(DishGroup group)
        {
            return GetAllPossibleDish().Sum(finalNode => finalNode.group == group ? GetDishWeight(finalNode) : 0f);
        }

        /// <summary>
        /// Scales each dish so a group's dishes together sum to the group weight. Example: group
        /// weight 2 with dish weights 1 and 3 gives a total of 4 and a factor of 0.5, so the dishes
        /// get 0.5 and 1.5. The negated comparison returns 0 for a zero, negative or NaN total.
        /// </summary>
        public float GetGroupWeightPerCount(DishGroup group)
        {
            var total = GetGroupTotalWeight(group);
            if (!(total > 0)) return 0;
            return GetGroupWeight(group) / total;
        }


        public float GetDishWeight(FinalNode dish)
        {
            return dishWeights.Find((dishWeight) => dishWeight.dish == dish)?.weight ?? 0;
        }

        /// <summary>
        /// The effective draw weight of a dish, matching the weight used by GenerateDishes.
        /// </summary>
        public float GetDishWeightWithGroup(FinalNode dish)
        {
            return GetDishWeight(dish) * GetGroupWeightPerCount(dish.group);
        }

        /// <summary>
        /// Recomputed on every call: item nodes reachable from each enabled dish's graph, each
        /// listed once.
        /// </summary>
        public IEnumerable<ItemNode> GetUsedItemNodes()
        {
            return dishToggles
                .Where(dishToggle => dishToggle.enable)
                .SelectMany(dishToggle => LevelType.GetAllNodes(dishToggle.dish))
                .Where(itemNode => itemNode is ItemNode)
                .Cast<ItemNode>()
                .Distinct();
        }

        /// <summary>
        /// Groups of the enabled dishes, each listed once.
        /// </summary>
        public List<DishGroup> GetAllPossibleGroup()
        {
            return GetAllPossibleDish().Select(finalNode => finalNode.group).Distinct().ToList();
        }

        public List<FinalNode> GetAllPossibleDish()
        {
            return dishToggles.Where(dishToggle => dishToggle.enable).Select(dishToggle => dishToggle.dish).ToList();
        }

        /// <summary>
        /// Makes count independent draws with replacement, so a dish can repeat. Each draw uses
        /// dish weight times its group factor. After OnValidate, dishWeights holds only enabled
        /// dishes.
        /// </summary>
        public List<FinalNode> GenerateDishes(int count, System.Random random = null)
        {
            var ret = new List<FinalNode>();
            for (int i = 0; i < count; i++)
            {
                ret.Add(dishWeights.GetWeightedRandom(dishWeight => dishWeight.weight * GetGroupWeightPerCount(dishWeight.dish.group), random).dish);
            }

            return ret;
        }

        /// <summary>
        /// Uses one difficulty as both bounds of the range.
        /// </summary>
        public List<FinalNode> GenerateDishes(int count, float difficulty, System.Random random = null)
        {
            return GenerateDishes(count, difficulty, difficulty, random);
        }

        /// <summary>
        /// Like the unbounded overload, but each weight is also multiplied by
        /// MathUtil.LogisticLogMinMax of the dish's difficulty against the given bounds.
        /// </summary>
        public List<FinalNode> GenerateDishes(int count, float minDifficulty, float maxDifficulty, System.Random random = null)
        {
            var result = new List<FinalNode>();
            for (int i = 0; i < count; i++)
            {
                result.Add(dishWeights.GetWeightedRandom((dishWeight) =>
                {
                    var finalNode = dishWeight.dish;
                    var weight = dishWeight.weight * GetGroupWeightPerCount(finalNode.group);
                    return MathUtil.LogisticLogMinMax(finalNode.difficulty, minDifficulty, maxDifficulty, 0.5f, 1f) * weight;
                }, random).dish);
            }

            return result;
        }

        /// <summary>
        /// Maps the normalized bounds onto the enabled dishes' own difficulty span with
        /// MathUtil.LerpExp, then draws like the bounded overload. Min and Max throw when no dish
        /// is enabled.
        /// </summary>
        public List<FinalNode> GenerateDishesNormalized(int amount, float minDifficultyNormalized, float maxDifficultyNormalized,
            System.Random random = null)
        {
            var result = new List<FinalNode>();

            float minChefDifficulty = GetAllPossibleDish().Min((dish) => dish.difficulty);
            float maxChefDifficulty = GetAllPossibleDish().Max((dish) => dish.difficulty);

            float minMapDifficulty = MathUtil.LerpExp(minChefDifficulty, maxChefDifficulty, minDifficultyNormalized);
            float maxMapDifficulty = MathUtil.LerpExp(minChefDifficulty, maxChefDifficulty, maxDifficultyNormalized);

            for (int i = 0; i < amount; i++)
            {
                result.Add(dishWeights.GetWeightedRandom((dishWeight) =>
                {
                    var finalNode = dishWeight.dish;
                    var weight = dishWeight.weight * GetGroupWeightPerCount(finalNode.group);
                    return MathUtil.LogisticLogMinMax(finalNode.difficulty, minMapDifficulty, maxMapDifficulty, 0.5f, 1f) * weight;
                }, random).dish);
            }

            return result;
        }

        /// <summary>
        /// A null or destroyed reference is inactive. Otherwise the object is active when it is an
        /// item node used by an enabled dish, or an enabled SO key.
        /// </summary>
        public bool IsObjectActive(ScriptableObject soRef)
        {
            if (!soRef) return false;
            if (GetUsedItemNodes().Contains(soRef)) return true;
            return soKeys.Any(soKey => soKey.key == soRef && soKey.enable);
        }

        /// <summary>
        /// Finds the progression that contains this level; the helpers below fall back to defaults
        /// when none is found.
        /// </summary>
        public LevelProgression GetLevelProgression()
        {
            return SingletonSO<GlobalRef>.I.levelProgressions.GetLevelProgression(this);
        }

        public int GetIndex()
        {
            // Defaults to index 0 when no progression contains this level.
            return GetLevelProgression()?.GetLevelIndex(this) ?? 0;
        }

        public bool IsFirstLevel()
        {
            return GetLevelProgression()?.GetIsFirstLevel(this) ?? false;
        }

        public bool IsLastLevel()
        {
            return GetLevelProgression()?.GetIsLastLevel(this) ?? false;
        }

        public float GetPercentage()
        {
            // Defaults to 0, so curves are evaluated at their start.
            return GetLevelProgression()?.GetLevelPercentage(this) ?? 0f;
        }

        /// <summary>
        /// Saved record for one level: the goals, the last run's results, and five-entry
        /// per-difficulty best lists indexed by the zero-based difficulty.
        /// </summary>
        [Serializable]
        public class LevelData
        {
            /// <summary>
            /// Marked NonSerialized, so it is not stored with the other fields and wave setup runs
            /// again once the record is loaded.
            /// </summary>
            [System.NonSerialized]
            public bool IsWaveSet = false;
            [SerializeField] private List<int> _Goals;
            public int MaxGoal;

            public float TempAccuracy;
            public bool TempSideQuestCompleted;
            public float TempStarProgress;

            [SerializeField] private List<float> _BestAccuracyTier;
            [SerializeField] private List<float> _BestStarProgressTier;
            [SerializeField] private List<bool> _BestSideQuestCompleted;

            /// <summary>
            /// Created on first access as three zeros when absent.
            /// </summary>
            public List<int> Goals => _Goals ??= Enumerable.Repeat(0, 3).ToList();

            /// <summary>
            /// Divider points [0, Goals..., MaxGoal] that star progress is measured against; the
            /// integer part of star progress counts the thresholds passed.
            /// </summary>
            private IReadOnlyList<float> dividers => Enumerable.Repeat(0, 1).Concat(Goals).Append(MaxGoal).Select(v => (float)v).ToList();

            /// <summary>
            /// Only star progress is stored; sales are rebuilt from it and rounded, so they follow
            /// any later change to the goals.
            /// </summary>
            public int TempSaleReached => Mathf.RoundToInt(MathUtil.LerpSection(TempStarProgress, dividers));
            public float TempProgress
            {
                get {
                    // Guards the division when goals were never set up.
                    if (MaxGoal <= 0) return 0;
                else return MathUtil.LerpSection(TempStarProgress, dividers) / MaxGoal;
                }
            }
            /// <summary>
            /// Truncates then caps at Goals.Count: progress 2.7 gives 2 stars, and 3.9 or more
            /// gives 3.
            /// </summary>
            public int TempStarObtained => Mathf.Clamp((int)TempStarProgress, 0, Goals.Count);
            public int TempStarObtainedWithSideQuest => TempStarObtained + (TempSideQuestCompleted ? 1 : 0);

            /// <summary>
            /// Each tier list is created on first access with five zero or false entries.
            /// </summary>
            public List<float> BestAccuracyTier => _BestAccuracyTier ??= Enumerable.Repeat(0f, 5).ToList();
            public List<float> BestStarProgressTier => _BestStarProgressTier ??= Enumerable.Repeat(0f, 5).ToList();
            public List<bool> BestSideQuestCompletedTier => _BestSideQuestCompleted ??= Enumerable.Repeat(false, 5).ToList();
            public float BestAccuracy => GetBestAccuracy(LevelDifficulty.VeryEasy);
            public float BestStarProgress => GetBestStarProgress(LevelDifficulty.VeryEasy);
            public int BestSaleReached => GetBestSaleReached(LevelDifficulty.VeryEasy);
            public bool BestSideQuestCompleted => GetBestSideQuestCompleted(LevelDifficulty.VeryEasy);
            public float BestProgress => GetBestProgress(LevelDifficulty.VeryEasy);
            public int BestStarObtained => GetBestStarObtained(LevelDifficulty.VeryEasy);
            public int BestStarObtainedWithSideQuest => GetBestStarObtainedWithSideQuest(LevelDifficulty.VeryEasy);

            public float CurrentBestAccuracy => GetBestAccuracy(SingletonSO<GameBalance>.I.difficulty.Value);
            public float CurrentBestStarProgress => GetBestStarProgress(SingletonSO<GameBalance>.I.difficulty.Value);
            public int CurrentBestSaleReached => GetBestSaleReached(SingletonSO<GameBalance>.I.difficulty.Value);
            public bool CurrentBestSideQuestCompleted => GetBestSideQuestCompleted(SingletonSO<GameBalance>.I.difficulty.Value);
            public float CurrentBestProgress => GetBestProgress(SingletonSO<GameBalance>.I.difficulty.Value);
            public int CurrentBestStarObtained => GetBestStarObtained(SingletonSO<GameBalance>.I.difficulty.Value);
            public int CurrentBestStarObtainedWithSideQuest => GetBestStarObtainedWithSideQuest(SingletonSO<GameBalance>.I.difficulty.Value);


            /// <summary>
            /// Takes the highest value from the given difficulty's tier up to VeryHard's. Example:
            /// 0.7 at Normal and 0.9 at VeryHard make the best at Normal 0.9.
            /// </summary>
            public float GetBestAccuracy(LevelDifficulty difficulty)
            {
                var result = 0f;
                for (int tier = difficulty.ToZeroBased(); tier <= LevelDifficulty.VeryHard.ToZeroBased(); tier++)
                {
                    result = Mathf.Max(result, BestAccuracyTier.GetDefault(tier));
                }

                return result;
            }

            public float GetBestStarProgress(LevelDifficulty difficulty)
            {
                var result = 0f;
                for (int tier = difficulty.ToZeroBased(); tier <= LevelDifficulty.VeryHard.ToZeroBased(); tier++)
                {
                    result = Mathf.Max(result, BestStarProgressTier.GetDefault(tier));
                }

                return result;
            }

            /// <summary>
            /// Converts the best star progress back to sales using the current dividers.
            /// </summary>
            public int GetBestSaleReached(LevelDifficulty difficulty)
            {
                return Mathf.RoundToInt(MathUtil.LerpSection(GetBestStarProgress(difficulty), dividers));
            }

            /// <summary>
            /// True when any tier from the given one up to VeryHard has the side quest completed.
            /// </summary>
            public bool GetBestSideQuestCompleted(LevelDifficulty difficulty)
            {
                bool result = false;
                for (int tier = difficulty.ToZeroBased(); tier <= LevelDifficulty.VeryHard.ToZeroBased(); tier++)
                {
                    result = result || BestSideQuestCompletedTier.GetDefault(tier);
                }

                return result;
            }

            /// <summary>
            /// Fraction of MaxGoal, or 0 when MaxGoal is not positive.
            /// </summary>
            public float GetBestProgress(LevelDifficulty difficulty)
            {
                if (MaxGoal <= 0) return 0;
                return MathUtil.LerpSection(GetBestStarProgress(difficulty), dividers) / MaxGoal;
            }

            public int GetBestStarObtained(LevelDifficulty difficulty)
            {
                return Mathf.Clamp((int)GetBestStarProgress(difficulty), 0, Goals.Count);
            }

            public int GetBestStarObtainedWithSideQuest(LevelDifficulty difficulty)
            {
                var starObtained = GetBestStarObtained(difficulty);
                bool sideQuestClear = GetBestSideQuestCompleted(difficulty);
                return starObtained + (sideQuestClear ? 1 : 0);
            }

            /// <summary>
            /// Winning means at least one star, that is, star progress of 1 or more.
            /// </summary>
            public bool IsTempWinning()
            {
                return TempStarObtained > 0;
            }

            public bool IsCurrentBestWinning()
            {
                return CurrentBestStarObtained > 0;
            }

            public bool IsBestWinning()
            {
                return BestStarObtained > 0;
            }

            /// <summary>
            /// Always replaces the temporary value, but only raises the tier's best and never
            /// lowers it.
            /// </summary>
            public void SetTempStarProgress(float value, LevelDifficulty difficulty)
            {
                int difficultyZeroBased = difficulty.ToZeroBased();
                TempStarProgress = value;
                BestStarProgressTier.SetDefault(difficultyZeroBased, Mathf.Max(value, BestStarProgressTier.GetDefault(difficultyZeroBased)));
            }

            /// <summary>
            /// Converts sales into star progress over the dividers, which must already hold the
            /// goals.
            /// </summary>
            public void SetTempSaleReached(int value, LevelDifficulty difficulty)
            {
                SetTempStarProgress(MathUtil.InverseLerpSection(value, dividers), difficulty);
            }

            /// <summary>
            /// Takes a fraction of MaxGoal and converts that sale amount to star progress.
            /// </summary>
            public void SetTempProgress(float value, LevelDifficulty difficulty)
            {
                SetTempStarProgress(MathUtil.InverseLerpSection(value * MaxGoal, dividers), difficulty);
            }

            /// <summary>
            /// The best flag changes only on a winning run and can only be set, never cleared.
            /// </summary>
            public void SetTempSideQuestCompleted(bool value, LevelDifficulty difficulty)
            {
                int difficultyZeroBased = difficulty.ToZeroBased();
                TempSideQuestCompleted = value;
                if (IsTempWinning())
                {
                    BestSideQuestCompletedTier.SetDefault(difficultyZeroBased, value || BestSideQuestCompletedTier.GetDefault(difficultyZeroBased));
                }
            }

            /// <summary>
            /// Best accuracy rises only on a winning run, so star progress must be set first.
            /// </summary>
            public void SetTempAccuracy(float value, LevelDifficulty difficulty)
            {
                int difficultyZeroBased = difficulty.ToZeroBased();
                TempAccuracy = value;
                if (IsTempWinning())
                {
                    BestAccuracyTier.SetDefault(difficultyZeroBased, Mathf.Max(value, BestAccuracyTier.GetDefault(difficultyZeroBased)));
                }
            }
        }
    }
}
