/*
 * Runs one kitchen station that hands out the outputs of an ItemNode in a way set by item type:
 * Permanent gives without limit, Stack counts down a supply, and Process cooks a placed item,
 * marks it processed, then clears it as burnt if it is left too long. Each operation has a real
 * form and a preview form; preview values reserve a change ahead of time, and the real call later
 * commits it and sets preview back equal to the real state. QueueChef, registered as the word's
 * completion check, reserves a pick, sends the chef here, waits, then commits. Changes are
 * announced through CookingManager.OnStateChanged, which drives UpdateState.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using FMODUnity;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;
using RS.Util;
using Core.Words;

namespace Core.Dish
{
    [SelectionBase]
    public class ItemPicker : MonoBehaviour
    {
        /// <summary>
        /// Raised once at the end of each QueueChef run that is not cancelled.
        /// </summary>
        public static event Action WordTyped;
        /// <summary>
        /// With no itemNode, the station counts as Permanent.
        /// </summary>
        public ItemNode.ItemType type => itemNode?.itemType ?? ItemNode.ItemType.Permanent;
        public bool stageWarning => _stageWarning;
        /// <summary>
        /// Fraction of the current stage at which the warning fires once; for example, 0.8 of a 10
        /// s cook fires at 8 s.
        /// </summary>
        public float stageWarningThreshold = 0.8f;
        public int itemIndex => _itemIndex;
        public int lastItemIndex => _lastItemIndex;
        public int previewIndex => _previewIndex;
        public int currentStack => _currentStack;
        public int currentStackPreview => _currentStackPreview;
        /// <summary>
        /// -1 means nothing is placed, and any other value indexes itemNode.output. The _last
        /// fields hold the values seen at the previous UpdateState so that changes can be detected.
        /// </summary>
        private int _itemIndex = -1;
        private int _lastItemIndex = -1;
        /// <summary>
        /// Preview calls change only these copies, and real calls reset them to the real values.
        /// </summary>
        private int _previewIndex = -1;
        private int _currentStack = 0;
        private int _currentStackPreview = 0;
        private int _lastStack = 0;
        /// <summary>
        /// Time spent in the current stage, scaled by the restaurant time scale and reset to 0 at
        /// each stage change.
        /// </summary>
        private float _timeElapsedProcessing = 0;
        private bool _stageWarning = false;
        private bool _isProcessing = false;
        private bool _processed = false;
        private bool _isPreparing = false;
        /// <summary>
        /// _forceOn keeps the station running during pause, doubles the cooking speed until the
        /// item is processed, and makes TryPickItem report success.
        /// </summary>
        [SerializeField]
        private bool _forceOn = false;
        [SerializeField]
        private bool _pickable = true;
        public UnityEvent onItemAvailable = new UnityEvent();
        public UnityEvent onItemUnavailable = new UnityEvent();
        public UnityEvent onItemPicked = new UnityEvent();
        public UnityEvent onStateChanged = new UnityEvent();
        public UnityEvent onStageChangeWarning = new UnityEvent();
        public UnityEvent onNextStage = new UnityEvent();
        public UnityEvent onLastStage = new UnityEvent();
        public UnityEvent onPrepareStart = new UnityEvent();
        public UnityEvent onPrepareStop = new UnityEvent();
        public bool processed => _processed;
        public bool isProcessing => _isProcessing;
        public bool isPreparing => _isPreparing;
        /// <summary>
        /// Length of the current stage: processTime until the item is processed, then burnTime
        /// until it burns.
        /// </summary>
        public float durationProcess => _processed ? itemNode.burnTime : itemNode.processTime;
        public float processTime => itemNode.processTime;
        public float burnTime => itemNode.burnTime;
        /// <summary>
        /// For example, 3 s elapsed of a 4 s stage gives 0.75; a stage of zero length yields 0.
        /// </summary>
        public float progressProcess => durationProcess > 0 ? _timeElapsedProcessing / durationProcess : 0;
        /// <summary>
        /// Setting either flag recomputes the state at once, so the input controller sees the
        /// change right away.
        /// </summary>
        public bool forceOn
        {
            get => _forceOn;
            set
            {
                _forceOn = value;
                UpdateState();
            }
        }
        public bool pickable
        {
            get => _pickable;
            set
            {
                _pickable = value;
                UpdateState();
            }
        }
        public int stackSize => itemNode.maxStack;
        public WordObject wordObject => wordStack.wordObject;
        public ItemNode itemNode;
        public Transform chefPosition;
        public WordStack wordStack;
        public EventReference ambienceFoodProcessed;
        public EventReference ambienceFoodPrepared;
        public EventReference sfxFoodPicked;
        public EventReference sfxFoodWarning;
        public EventReference sfxFoodDone;
        public EventReference sfxFoodBurnt;
        private EventBinding<LevelChangedEvent> _levelChangedBinding;

        /// <summary>
        /// Connects each state event to audio and gives the word object this node's text generator.
        /// It also makes QueueChef the word's completion check, so finishing the word sends the
        /// chef.
        /// </summary>
        void Awake()
        {
            onItemAvailable.AddListener(() => SingletonSO<AudioManager2>.I.PlayAmbience(ambienceFoodProcessed));
            onItemUnavailable.AddListener(() => SingletonSO<AudioManager2>.I.StopAmbience(ambienceFoodProcessed));
            onItemPicked.AddListener(() => SingletonSO<AudioManager2>.I.PlaySFX(sfxFoodPicked));
            onStageChangeWarning.AddListener(() => SingletonSO<AudioManager2>.I.PlaySFX(sfxFoodWarning));
            onNextStage.AddListener(() => SingletonSO<AudioManager2>.I.PlaySFX(sfxFoodDone));
            onLastStage.AddListener(() => SingletonSO<AudioManager2>.I.PlaySFX(sfxFoodBurnt));
            onPrepareStart.AddListener(() => SingletonSO<AudioManager2>.I.PlayAmbience(ambienceFoodPrepared));
            onPrepareStop.AddListener(() => SingletonSO<AudioManager2>.I.StopAmbience(ambienceFoodPrepared));

            if (itemNode)
            {
                wordObject.TextGenerator = itemNode.textGenerator;
            }
            wordObject.SetCompleteCheck(QueueChef);
        }

        void Start()
        {
            ResetStack();

            // This call is needed for non-Stack stations, where ResetStack returns early without
            // announcing anything.
            SingletonMB<CookingManager>.I.OnStateChanged.Invoke();
        }

        void OnEnable()
        {
            SingletonMB<CookingManager>.I.OnStateChanged.AddListener(UpdateState);
            SingletonMB<Tray>.I.OnSlotChanged.AddListener(UpdateState);
            // Announcing right after subscribing makes UpdateState run against the current state.
            SingletonMB<CookingManager>.I.OnStateChanged.Invoke();
        }

        void OnDisable()
        {
            SingletonMB<CookingManager>.I.OnStateChanged.RemoveListener(UpdateState);
            SingletonMB<Tray>.I.OnSlotChanged.RemoveListener(UpdateState);
        }

        void Update()
        {
            // While the game is paused, only a forced-on station keeps cooking.
            if (SingletonSO<GlobalRef>.I.isPaused.Value && !forceOn)
                return;

            if (type == ItemNode.ItemType.Process && _isProcessing && durationProcess > 0)
            {
                // A forced-on station stops its clock once the item is processed, so forced items
                // never burn.
                if (!forceOn || !_processed)
                {
                    float speedMult = forceOn ? 2f : 1f;
                    _timeElapsedProcessing += Time.deltaTime * SingletonMB<RestaurantManager>.I.GetTimeScale() * speedMult;
                }

                // The warning fires once per stage, and its flag is cleared when the stage ends.
                if (progressProcess >= stageWarningThreshold && !_stageWarning)
                {
                    _stageWarning = true;
                    onStageChangeWarning?.Invoke();
                }

                // With processTime 4, after 4 s of scaled time the item becomes processed and the
                // clock restarts for burnTime. Reaching burnTime then clears the item and raises
                // DishBurnedEvent.
                if (progressProcess >= 1)
                {
                    _timeElapsedProcessing = 0;
                    _stageWarning = false;
                    if (!_processed)
                    {
                        _processed = true;
                        SingletonMB<CookingManager>.I.OnStateChanged.Invoke();
                        onNextStage.Invoke();
                    }
                    else
                    {
                        _processed = false;
                        _isProcessing = false;
                        ClearItem();
                        SingletonMB<CookingManager>.I.OnStateChanged.Invoke();
                        EventBus<DishBurnedEvent>.Raise(new DishBurnedEvent());
                        onLastStage.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Tells the input controller whether a preview pick would succeed right now, using a check
        /// that changes nothing. It then compares the index and stack with the last values so that
        /// the available and unavailable events fire only on transitions.
        /// </summary>
        void UpdateState()
        {
            if (!forceOn)
            {
                wordStack.receiveInputController?.SetSameAnd(TryPickItem(true, true));
            }
            else
            {
                wordStack.receiveInputController?.SetSameAlways(TryPickItem(true, true));
            }

            // Process stations report only changes between empty and holding an item; a switch
            // from one item straight to another fires neither event.
            if (type == ItemNode.ItemType.Process && _itemIndex != _lastItemIndex)
            {
                if (_itemIndex != -1 && _lastItemIndex == -1)
                {
                    onItemAvailable.Invoke();
                }
                else if (_itemIndex == -1 && _lastItemIndex != -1)
                {
                    onItemUnavailable.Invoke();
                }
            }
            else if (type == ItemNode.ItemType.Stack && _currentStack != _lastStack)
            {
                // Stack stations fire on every change in count: available while above zero and
                // unavailable at zero, so going from 3 to 2 fires available again.
                if (_currentStack > 0)
                {
                    onItemAvailable.Invoke();
                }
                else
                {
                    onItemUnavailable.Invoke();
                }
            }

            _lastItemIndex = _itemIndex;
            _lastStack = _currentStack;
            onStateChanged.Invoke();
        }

        public void PickItem()
        {
            TryPickItem();
        }

        public void PickPreview()
        {
            TryPickItem(true);
        }

        public void DoAction()
        {
            TryAction();
        }

        public void DoActionPreview()
        {
            TryAction(true);
        }

        /// <summary>
        /// Both chef tasks are created before anything is awaited. The pick is reserved in preview
        /// form at once, so later checks see it as taken.
        /// </summary>
        public async UniTask QueueChef(CancellationToken ct = default)
        {
            var chefTask = SingletonMB<Chef>.I.GoToWorldPOI(chefPosition ?? transform, ct);
            float prepareDuration = SingletonSO<GameBalance>.I.GetPrepareDuration(itemNode.prepareDurationMod);
            UniTask prepareTask = SingletonMB<Chef>.I.WaitForSeconds(prepareDuration, ct);
            TryAction(true);

            try
            {
                await chefTask;
                StartPreparing();
                await prepareTask;
            }
            catch (Exception ex)
            {
                TryUndoPreview();
                StopPreparing();

                throw ex;
            }
            // Commits the pick for real, which also resets the preview to match.
            TryAction();

            // Multiple pickups keep reserving, waiting and committing one more each round. The
            // loop ends when the chef has another action queued or a preview pick fails, for
            // example on an empty stack.
            if (itemNode.pickupType == ItemNode.PickupType.Multiple)
            {
                while (!SingletonMB<Chef>.I.HasNextAction())
                {
                    if (TryAction(true))
                    {
                        prepareTask = SingletonMB<Chef>.I.WaitForSeconds(prepareDuration, ct);
                        try
                        {
                            await prepareTask;
                        }
                        catch
                        {
                            // Cancelled while waiting: released and stopped as on the walk above.
                            TryUndoPreview();
                            StopPreparing();
                            throw;
                        }
                        TryAction();
                    }
                    else
                    {
                        break;
                    }
                }
            }
            // StopPreparing also runs on the error paths, so the prepare ambience stops on every
            // exit.
            WordTyped?.Invoke();
            StopPreparing();
        }

        void StartPreparing()
        {
            _isPreparing = true;
            onPrepareStart.Invoke();
        }

        void StopPreparing()
        {
            _isPreparing = false;
            onPrepareStop.Invoke();
        }

        /// <summary>
        /// Asks CookingManager to take back a reserved output. For Process this is the previewed
        /// index, or the real index when the preview is -1 after a preview pick; other types try
        /// every output. On any success, the local preview is reverted as well.
        /// </summary>
        public bool TryUndoPreview()
        {
            bool success = false;
            if (type == ItemNode.ItemType.Process)
            {
                success = SingletonMB<CookingManager>.I.TryUndoPreview(itemNode.GetOutputP(_previewIndex != -1 ? _previewIndex : _itemIndex));
            }
            else
            {
                for (int i = 0; i < itemNode.output.Count; i++)
                {
                    if (SingletonMB<CookingManager>.I.TryUndoPreview(itemNode.GetOutputP(i)))
                    {
                        success = true;
                    }
                }
            }
            if (success)
            {
                TryRevertPreview();
            }
            return success;
        }

        /// <summary>
        /// Sets the preview back to the real state and announces it; returns false when there is
        /// nothing to revert. For Process it acts only when the preview index equals index, so the
        /// default -1 matches only after a preview pick cleared it, and a placed item then counts
        /// as processing again.
        /// </summary>
        public bool TryRevertPreview(int index = -1)
        {
            if (type == ItemNode.ItemType.Permanent)
                return false;
            if (type == ItemNode.ItemType.Process)
            {
                if (_previewIndex != index)
                    return false;
                if (_previewIndex == _itemIndex)
                    return false;
                _previewIndex = _itemIndex;
                _isProcessing = !(_itemIndex == -1);
            }
            else if (type == ItemNode.ItemType.Stack)
            {
                if (_currentStackPreview == _currentStack)
                    return false;
                _currentStackPreview = _currentStack;
            }
            SingletonMB<CookingManager>.I.OnStateChanged.Invoke();
            return true;
        }

        /// <summary>
        /// Same as TryPickItem: isPreview changes only the preview state, and onlyChecking changes
        /// nothing and just reports the result.
        /// </summary>
        public bool TryAction(bool isPreview = false, bool onlyChecking = false)
        {
            return TryPickItem(isPreview, onlyChecking);
        }

        /// <summary>
        /// Checks that the chosen state, real or preview, has something to give, then asks
        /// CookingManager to take the output. Process offers the placed item's output; other types
        /// try every output and succeed if any one is accepted. Forced-on stations return true even
        /// when nothing was handed over.
        /// </summary>
        public bool TryPickItem(bool isPreview = false, bool onlyChecking = false)
        {
            if (!_pickable)
                return false;
            int index = !isPreview ? _itemIndex : _previewIndex;
            int stack = !isPreview ? _currentStack : _currentStackPreview;
            if (type == ItemNode.ItemType.Stack && stack <= 0)
                return false;
            // Process needs an item that is both placed and processed; a raw item cannot be
            // picked.
            if (type == ItemNode.ItemType.Process && (index == -1 || !_processed))
                return false;

            bool success = false;
            if (type == ItemNode.ItemType.Process)
            {
                success = SingletonMB<CookingManager>.I.TryProcessItem(
                    itemNode.GetOutputP(index),
                    isPreview,
                    onlyChecking,
                    transform.position);
            }
            else
            {
                for (int i = 0; i < itemNode.output.Count; i++)
                {
                    if (SingletonMB<CookingManager>.I.TryProcessItem(itemNode.GetOutputP(i), isPreview, onlyChecking, transform.position))
                    {
                        success = true;
                    }
                }
            }

            if (success && !onlyChecking)
            {
                // A real pick empties the station or removes one from the stack, and resets the
                // preview to equal the real state.
                if (!isPreview)
                {
                    if (type == ItemNode.ItemType.Process)
                    {
                        _itemIndex = -1;
                        _previewIndex = _itemIndex;
                        _isProcessing = false;
                        _processed = false;
                    }
                    else if (type == ItemNode.ItemType.Stack)
                    {
                        _currentStack--;
                        _currentStackPreview = _currentStack;
                    }
                    onItemPicked.Invoke();
                }
                else
                {
                    // A preview pick changes only the preview values; for example, stack 3 with
                    // preview 3 becomes preview 2, which reserves one item until the real pick.
                    if (type == ItemNode.ItemType.Process)
                    {
                        _previewIndex = -1;
                        // Clearing this pauses the Update clock while the pick is reserved, and
                        // TryRevertPreview restarts it.
                        _isProcessing = false;
                    }
                    else if (type == ItemNode.ItemType.Stack)
                    {
                        _currentStackPreview--;
                    }
                }
                SingletonMB<CookingManager>.I.OnStateChanged.Invoke();
            }

            if (forceOn)
            {
                return true;
            }
            return success;
        }

        /// <summary>
        /// Places output itemIndex on a Process station so that cooking starts from zero. A real
        /// put needs the station empty and the preview either free or reserved for this same index;
        /// a preview put needs only a free preview. Out-of-range indices are refused.
        /// </summary>
        public bool TryPutItem(int itemIndex, bool isPreview = false, bool onlyChecking = false)
        {
            if (type != ItemNode.ItemType.Process)
                return false;
            if (itemIndex < 0 || itemIndex >= itemNode.output.Count)
                return false;

            bool canPut = false;

            if (!isPreview)
            {
                canPut = (_itemIndex == -1 && (_previewIndex == itemIndex || _previewIndex == -1));
            }
            else
            {
                canPut = (_previewIndex == -1);
            }

            if (canPut && !onlyChecking)
            {
                if (!isPreview)
                {
                    _itemIndex = itemIndex;
                    _previewIndex = _itemIndex;
                    _isProcessing = true;
                }
                else
                {
                    _previewIndex = itemIndex;
                }
                if (!isPreview)
                {
                    _processed = false;
                    _timeElapsedProcessing = 0;
                }
                SingletonMB<CookingManager>.I.OnStateChanged.Invoke();
            }

            return canPut;
        }

        /// <summary>
        /// Takes back an item that was handed out: Permanent always accepts and Stack adds one
        /// back. Process places the item as TryPutItem does, but already processed, so the burn
        /// clock starts from zero.
        /// </summary>
        public bool TryCancelItem(int itemIndex, bool isPreview = false, bool onlyChecking = false)
        {
            if (type == ItemNode.ItemType.Permanent)
                return true;
            if (type == ItemNode.ItemType.Stack)
            {
                return TryAddStack(1, isPreview, onlyChecking);
            }
            if (itemIndex < 0 || itemIndex >= itemNode.output.Count)
                return false;
            bool canPut = false;

            if (!isPreview)
            {
                canPut = (_itemIndex == -1 && (_previewIndex == itemIndex || _previewIndex == -1));
            }
            else
            {
                canPut = (_previewIndex == -1);
            }

            if (canPut && !onlyChecking)
            {
                if (!isPreview)
                {
                    _itemIndex = itemIndex;
                    _previewIndex = _itemIndex;
                    _isProcessing = true;
                }
                else
                {
                    _previewIndex = itemIndex;
                }
                if (!isPreview)
                {
                    _processed = true;
                    _timeElapsedProcessing = 0;
                }
                SingletonMB<CookingManager>.I.OnStateChanged.Invoke();
            }

            return canPut;
        }

        /// <summary>
        /// Adds value to the chosen count, capped at stackSize; for example, 4 of 5 plus 3 gives 5.
        /// It refuses non-Stack stations, values of zero or less, and counts that are already full.
        /// A real add also resets the preview.
        /// </summary>
        public bool TryAddStack(int value = 1, bool isPreview = false, bool onlyChecking = false)
        {
            int stack = !isPreview ? _currentStack : _currentStackPreview;
            if (type != ItemNode.ItemType.Stack)
                return false;
            if (value <= 0 || stack >= stackSize)
                return false;

            bool canPut = true;

            if (canPut && !onlyChecking)
            {
                if (!isPreview)
                {
                    _currentStack = Mathf.Min(_currentStack + value, stackSize);
                    _currentStackPreview = _currentStack;
                }
                else
                {
                    _currentStackPreview = Mathf.Min(_currentStackPreview + value, stackSize);
                }
                SingletonMB<CookingManager>.I.OnStateChanged.Invoke();
            }

            return canPut;
        }

        /// <summary>
        /// Restores both the real and preview counts to itemNode.initStack; other types ignore this
        /// call.
        /// </summary>
        public void ResetStack()
        {
            if (type != ItemNode.ItemType.Stack)
                return;
            _currentStack = itemNode.initStack;
            _currentStackPreview = _currentStack;
            SingletonMB<CookingManager>.I.OnStateChanged.Invoke();
        }

        /// <summary>
        /// Empties a Process station in both real and preview state; Update calls this when an item
        /// burns.
        /// </summary>
        public void ClearItem()
        {
            if (type != ItemNode.ItemType.Process)
                return;
            _itemIndex = -1;
            _previewIndex = -1;
            _processed = false;
            _isProcessing = false;
            SingletonMB<CookingManager>.I.OnStateChanged.Invoke();
        }
    }
}
