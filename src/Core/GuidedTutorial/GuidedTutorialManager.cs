/*
 * Runs one-shot guided tutorials in response to restaurant gameplay events. Handlers subscribed in
 * OnEnable wait for any active mini-game to end, then pass a behaviour tree, a setup callback and
 * an optional still-valid check to PlayTutorial, which hands the run to a shared async queue.
 * PlayTutorialInternal skips trees whose names are already in the save data's done dictionary and
 * fills the tree's exposed parameters through the callback. It then awaits the tree's result and,
 * on success, records the tree as done and saves. The public popup and highlight methods fade a
 * focus mask over target objects, place the tutorial popup beside them and force-pause the game
 * while the mask is up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Dish;
using Core.LevelManagement;
using Core.Words;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using RS.Util;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Core.GuidedTutorial
{
    public class GuidedTutorialManager : SingletonSceneMB<GuidedTutorialManager>
    {
        /// <summary>
        /// PlayTutorial does nothing unless this variable is assigned and its value is true,
        /// checked at request time rather than when the queued run starts.
        /// </summary>
        public BoolVariable enableTutorial;
        /// <summary>
        /// The mask's RectTransform is moved and resized to frame the highlighted target; a
        /// sizeDelta of zero marks it as collapsed, which HighlightObject uses to snap rather than
        /// slide.
        /// </summary>
        public CanvasGroup focusMask;
        public BehaviourTreeOwner behaviourTreeOwner;

        EventBinding<CustomerRequestEvent> _customerRequestBinding;
        EventBinding<CustomerCanBeServedEvent> _customerCanBeServedBinding;
        EventBinding<CustomerDishRequestEvent> _customerDishRequestBinding;
        EventBinding<UpgradeSceneEvent> _upgradeSceneBinding;
        EventBinding<SideQuestStartedEvent> _sideQuestStartedBinding;
        /// <summary>
        /// Shared by every PlayTutorial call; each request is handed over as a deferred function
        /// instead of running directly.
        /// </summary>
        AsyncQueue tutorialQueue = new();
        public IBlackboard blackboard => behaviourTreeOwner.blackboard;

        /// <summary>
        /// Keys are behaviour tree names taken from the save data; IsTutorialDone only tests
        /// whether the key exists, so the stored bool is never read.
        /// </summary>
        Dictionary<string, bool> isDone => SingletonSO<SavingManager>.I.saveData.TutorialIsDones;

        protected override void SingletonAwakened()
        {
            base.SingletonAwakened();

            // The bindings are built once here so that OnEnable and OnDisable register and
            // deregister the same instances.
            _customerRequestBinding = new EventBinding<CustomerRequestEvent>(OnCustomerRequestDish);
            _customerCanBeServedBinding = new EventBinding<CustomerCanBeServedEvent>(OnCustomerCanBeServed);
            _customerDishRequestBinding = new EventBinding<CustomerDishRequestEvent>(OnDishRequested);
            _upgradeSceneBinding = new EventBinding<UpgradeSceneEvent>(OnUpgradeScene);
            _sideQuestStartedBinding = new EventBinding<SideQuestStartedEvent>(OnSideQuestStarted);
        }

        void OnEnable()
        {
            RestaurantEvents.I.OnCustomerWantToPay.AddListener(OnCustomerWantToPay);
            RestaurantEvents.I.OnCustomerLeft.AddListener(OnCustomerLeft);
            RestaurantEvents.I.OnTrayItemAdded.AddListener(OnTrayItemAdded);
            RestaurantEvents.I.OnLevelStarted.AddListener(OnLevelStarted);
            RestaurantEvents.I.OnRatSteal.AddListener(OnRatSteal);
            RestaurantEvents.I.OnIntroCollider.AddListener(OnIntroCollider);
            EventBus<CustomerRequestEvent>.Register(_customerRequestBinding);
            EventBus<CustomerCanBeServedEvent>.Register(_customerCanBeServedBinding);
            EventBus<CustomerDishRequestEvent>.Register(_customerDishRequestBinding);
            EventBus<UpgradeSceneEvent>.Register(_upgradeSceneBinding);
            EventBus<SideQuestStartedEvent>.Register(_sideQuestStartedBinding);
        }

        private void OnDisable()
        {
            RestaurantEvents.I.OnCustomerWantToPay.RemoveListener(OnCustomerWantToPay);
            RestaurantEvents.I.OnCustomerLeft.RemoveListener(OnCustomerLeft);
            RestaurantEvents.I.OnTrayItemAdded.RemoveListener(OnTrayItemAdded);
            RestaurantEvents.I.OnLevelStarted.RemoveListener(OnLevelStarted);
            RestaurantEvents.I.OnRatSteal.RemoveListener(OnRatSteal);
            RestaurantEvents.I.OnIntroCollider.RemoveListener(OnIntroCollider);
            EventBus<CustomerRequestEvent>.Deregister(_customerRequestBinding);
            EventBus<CustomerCanBeServedEvent>.Deregister(_customerCanBeServedBinding);
            EventBus<CustomerDishRequestEvent>.Deregister(_customerDishRequestBinding);
            EventBus<UpgradeSceneEvent>.Deregister(_upgradeSceneBinding);
            EventBus<SideQuestStartedEvent>.Deregister(_sideQuestStartedBinding);
        }

        /// <summary>
        /// The entering object may carry an Actor with a customer group, a Rat, both or neither;
        /// each one found starts its own tutorial request.
        /// </summary>
        void OnIntroCollider(GameObject gameObject)
        {
            var actor = gameObject.GetComponent<Actor>();
            if (actor?.customerGroup)
            {
                OnCustomerSpawn(actor.customerGroup);
            }

            var rat = gameObject.GetComponent<Rat>();
            if (rat)
            {
                OnRatSpawn(rat);
            }
        }

        /// <summary>
        /// The tray slot is looked up only after the mini-game wait. The tree is chosen from the
        /// tray's fill: with traySize 3, a count of 2 plays AddToTray and a count of 3 plays
        /// FullTray.
        /// </summary>
        async void OnTrayItemAdded(FinalNode dish, int slotIndex)
        {
            await WaitMiniGame();
            var traySlot = Core.Dish.TrayUI.I.slots[slotIndex];

            // Runs only if the queued tutorial actually starts, after the tree is started and its
            // exposed parameters are bound.
            void InitFunc()
            {
                behaviourTreeOwner.SetExposedParameterValue("Dish", dish);
                behaviourTreeOwner.SetExposedParameterValue("TraySlot", traySlot);
            }

            if (Tray.I.slots.Count < Tray.I.traySize)
            {
                await PlayTutorial(SingletonSO<TutorialRef>.I.AddToTray, InitFunc);
            }
            else
            {
                await PlayTutorial(SingletonSO<TutorialRef>.I.FullTray, InitFunc);
            }
        }


        void OnCustomerLeft(CustomerGroup cg)
        {
        }

        void OnLevelStarted(Level level)
        {
        }

        /// <summary>
        /// The canExec lambda is evaluated when the queued run starts, so a customer group that is
        /// gone by then skips the tutorial.
        /// </summary>
        async void OnCustomerSpawn(CustomerGroup cg)
        {
            await WaitMiniGame();
            await PlayTutorial(SingletonSO<TutorialRef>.I.CustomerSpawn, () => SetBlackboard(cg), () => cg != null);
        }

        async void OnCustomerRequestDish(CustomerRequestEvent customerRequestEvent)
        {
            await WaitMiniGame();
            var cg = customerRequestEvent.CustomerGroup;
            // The tree depends on the customer type; if no tree is returned, PlayTutorialInternal
            // returns at its null check.
            await PlayTutorial(SingletonSO<TutorialRef>.I.FindCustomerTutorial(cg.customerType), () => SetBlackboard(cg), () => cg != null);
        }

        async void OnDishRequested(CustomerDishRequestEvent customerDishRequestEvent)
        {
            await WaitMiniGame();
            var customerUI = customerDishRequestEvent.CustomerUI;
            var ui = customerUI.dishRequester.GetComponent<DishRequesterUI>();
            // The order tutorial is awaited first, so the per-dish tutorials below queue only
            // after it has finished or been skipped.
            await PlayTutorial(SingletonSO<TutorialRef>.I.CustomerOrder, () => SetBlackboard(customerUI), () => customerUI != null);

            if (customerUI.dishRequester.isAnyDish)
            {
                return;
            }

            // One tutorial per requested dish, each awaited in turn so they play in the dishes'
            // list order.
            foreach (FinalNode tempDish in customerUI.dishRequester.requestedDishes)
            {
                var slot = ui.GetSlotFor(tempDish);

                await PlayTutorial(SingletonSO<TutorialRef>.I.FindDishTutorial(tempDish), () =>
                {
                    // Queued chef tasks are cancelled before the tutorial points the player at
                    // this dish's requester slot and item pickers.
                    Chef.I.CancelAllTasks();
                    behaviourTreeOwner.SetExposedParameterValue("RequesterSlot", slot);
                    SetBlackboard(tempDish);
                });
            }
        }

        async void OnCustomerWantToPay(CustomerGroup cg)
        {
            await WaitMiniGame();
            // The cash register and its word object are fetched once, after the mini-game wait but
            // before queuing, so the setup callback uses these captured references.
            var cashRegister = FindObjectOfType<CashRegister>();
            var wordObject = cashRegister.wordStack.wordObject;
            await PlayTutorial(SingletonSO<TutorialRef>.I.CustomerWantToPay, () =>
            {
                SetBlackboard(cg);
                behaviourTreeOwner.SetExposedParameterValue("GameObject", cashRegister.gameObject);
                behaviourTreeOwner.SetExposedParameterValue("WordObject", wordObject);
            }, () => cg != null);
        }

        async void OnRatSpawn(Rat rat)
        {
            await WaitMiniGame();
            await PlayTutorial(SingletonSO<TutorialRef>.I.RatSpawn, () =>
            {
                behaviourTreeOwner.SetExposedParameterValue("GameObject", rat.gameObject);
                behaviourTreeOwner.SetExposedParameterValue("WordObject", rat.wordObject);
            }, () => rat != null);
        }

        /// <summary>
        /// Same parameter setup as OnRatSpawn but with the steal tree; the rat check runs at
        /// dequeue time.
        /// </summary>
        async void OnRatSteal(Rat rat)
        {
            await WaitMiniGame();
            await PlayTutorial(SingletonSO<TutorialRef>.I.RatSteal, () =>
            {
                behaviourTreeOwner.SetExposedParameterValue("GameObject", rat.gameObject);
                behaviourTreeOwner.SetExposedParameterValue("WordObject", rat.wordObject);
            }, () => rat != null);
        }

        async void OnCustomerCanBeServed(CustomerCanBeServedEvent customerCanBeServedEvent)
        {
            await WaitMiniGame();
            await PlayTutorial(SingletonSO<TutorialRef>.I.CustomerCanBeServed, () => SetBlackboard(customerCanBeServedEvent.CustomerUI), () => customerCanBeServedEvent.CustomerUI != null);
        }

        async void OnUpgradeScene(UpgradeSceneEvent upgradeSceneEvent)
        {
            await WaitMiniGame();
            // The `this == null` checks use Unity's destroyed-object equality, so the handler
            // stops if the manager was destroyed during the awaits.
            if (this == null) return;
            await Cysharp.Threading.Tasks.UniTask.Delay(500); // delay to wait for refresh screen
            if (this == null) return;
            // Any missing tagged object or UpgradeItemUI component ends the handler silently
            // without queuing the tutorial.
            var trayUpgradeObj = GameObject.FindWithTag("TrayUpgrade");
            if (trayUpgradeObj == null)
            {
                return;
            }

            var doneUpgradeObj = GameObject.FindWithTag("DoneUpgrade");
            if (doneUpgradeObj == null)
            {
                return;
            }


            var trayUpgrade = trayUpgradeObj.GetComponent<UpgradeItemUI>();
            if (trayUpgrade == null)
            {
                return;
            }

            await PlayTutorial(SingletonSO<TutorialRef>.I.UpgradeScene, () =>
            {
                behaviourTreeOwner.SetExposedParameterValue("StarObject", upgradeSceneEvent.UpgradeUI.starCountText.transform.parent.gameObject);
                behaviourTreeOwner.SetExposedParameterValue("TrayWordObject", trayUpgrade.WordObject);
                behaviourTreeOwner.SetExposedParameterValue("BuyWordObject", upgradeSceneEvent.UpgradeUI.popup.BuyButton);
                behaviourTreeOwner.SetExposedParameterValue("BuyGameObject", upgradeSceneEvent.UpgradeUI.popup.BuyButton.transform.parent.gameObject);
                behaviourTreeOwner.SetExposedParameterValue("DoneGameObject", doneUpgradeObj);
            });
        }

        async void OnSideQuestStarted(SideQuestStartedEvent sideQuestStartedEvent)
        {
            await WaitMiniGame();
            await PlayTutorial(SingletonSO<TutorialRef>.I.SideQuest, () =>
            {
                behaviourTreeOwner.SetExposedParameterValue("SideQuestUI", SideQuestUI.I.gameObject);
            });
        }

        /// <summary>
        /// Returns at once when no mini-game is active; otherwise it polls the flag each frame
        /// until it turns false.
        /// </summary>
        async UniTask WaitMiniGame()
        {
            if (!SingletonSO<GlobalRef>.I.isMiniGameActive.Value) return;

            await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => !SingletonSO<GlobalRef>.I.isMiniGameActive.Value);
        }

        public void SetBlackboard(CustomerGroup cg)
        {
            behaviourTreeOwner.SetExposedParameterValue("FirstCustomer", cg.firstCustomer);
        }

        public void SetBlackboard(CustomerUI customerUI)
        {
            behaviourTreeOwner.SetExposedParameterValue("CustomerUI", customerUI);
        }

        /// <summary>
        /// Pickers are collected by walking the dish graph back from its input port, then reversed.
        /// For dish ← ItemNode B ← ItemNode A the walk adds B then A, so the reversed list is [A,
        /// B] and "ItemPicker" is A, the furthest upstream item.
        /// </summary>
        public void SetBlackboard(FinalNode dish)
        {
            var itemPickers = new List<ItemPicker>();
            GetItemPickers(itemPickers, dish.GetInputP());
            itemPickers.Reverse();
            var wordObjects = itemPickers.Select(x => x.wordObject).ToList();
            behaviourTreeOwner.SetExposedParameterValue("ItemPicker", itemPickers[0]);
            behaviourTreeOwner.SetExposedParameterValue("ItemPickers", itemPickers);
        }

        /// <summary>
        /// Recurses by node type: a FinalNode passes through its input, an ItemNode adds its first
        /// picker and follows the inputs feeding the connected output, a MiniGameNode follows its
        /// one input, and a CombinerNode follows the input for that output and then its init port.
        /// An unconnected port or any other node type ends that branch.
        /// </summary>
        public void GetItemPickers(List<ItemPicker> itemPickers, XNode.NodePort nodePort)
        {
            if (nodePort.Connection?.node == null) return;

            switch (nodePort.Connection.node)
            {
                case FinalNode finalNode:
                    GetItemPickers(itemPickers, finalNode.GetInputP());
                    break;
                case ItemNode itemNode:
                    itemPickers.Add(itemNode.GetItemPickers().First());
                    foreach (var inputP in itemNode.GetInputPsFromOutputP(nodePort.Connection))
                    {
                        GetItemPickers(itemPickers, inputP);
                    }

                    break;
                case MiniGameNode miniGameNode:
                    GetItemPickers(itemPickers, miniGameNode.GetInputPFromOutputP(nodePort.Connection));
                    break;
                case CombinerNode combinerNode:
                    GetItemPickers(itemPickers, combinerNode.GetInputPFromOutputP(nodePort.Connection));
                    GetItemPickers(itemPickers, combinerNode.GetInitP());
                    break;
            }
        }

        public bool IsTutorialDone(BehaviourTree tutorial)
        {
            return isDone.ContainsKey(tutorial.name);
        }

        public void MarkTutorialDone(BehaviourTree tutorial)
        {
            isDone[tutorial.name] = true;
        }

        /// <summary>
        /// The queued function captures all three arguments, so initFunc and canExec run later,
        /// when the queue reaches this request.
        /// </summary>
        public async UniTask PlayTutorial(BehaviourTree behaviourTree, Action initFunc = null, Func<bool> canExec = null)
        {
            if (enableTutorial && enableTutorial.Value)
            {
                await tutorialQueue.Queue(() => PlayTutorialInternal(behaviourTree, initFunc, canExec));
            }
        }

        /// <summary>
        /// The checks run in order: null tree, already done, then canExec. Any of them returns
        /// before the game state is touched.
        /// </summary>
        public async UniTask PlayTutorialInternal(BehaviourTree behaviourTree, Action initFunc = null, Func<bool> canExec = null)
        {
            if (behaviourTree == null)
            {
                return;
            }

            if (IsTutorialDone(behaviourTree))
            {
                return;
            }

            if (canExec != null && !canExec())
            {
                return;
            }

            // The tutorial waits out any current pause before the isTutorial flag is raised.
            await SingletonSO<GlobalRef>.I.WaitIfPaused();
            SingletonSO<GlobalRef>.I.isTutorial.Value = true;
            var source = new UniTaskCompletionSource();
            // Exceptions are swallowed because the chef or its actor may be absent in the scene.
            try
            {
                Chef.I.actor.forceMove = true;
            }
            catch
            {
                // ignored
            }

            // A successful tree completes the source. A failed one cancels it, so the await below
            // throws, MarkTutorialDone and Save are skipped and the tutorial can play again later.
            behaviourTreeOwner.StartBehaviour(behaviourTree, success =>
            {
                if (success)
                {
                    source.TrySetResult();
                }
                else
                {
                    Debug.Log($"Tutorial {behaviourTree.name} Failed");
                    source.TrySetCanceled();
                }
            });

            try
            {
                behaviourTreeOwner.BindExposedParameters();
                initFunc?.Invoke();
                await source.Task;
                MarkTutorialDone(behaviourTree);
                SingletonSO<SavingManager>.I.Save();
            }
            finally
            {
                try
                {
                    Chef.I.actor.forceMove = false;
                }
                catch
                {
                    // ignored
                }

                await DisableHighlight();
                SingletonSO<GlobalRef>.I.isTutorial.Value = false;
            }
        }

        /// <summary>
        /// The OnContinue task is taken right after Show, before the highlight fade is awaited.
        /// Null or empty content hides the popup at once and skips the highlight; with showContinue
        /// false the method returns once the fade ends.
        /// </summary>
        public async UniTask ShowPopUp(TutorialContent content, bool showContinue)
        {
            TutorialPopUp.I.Show(content, showContinue);

            var continueTask = TutorialPopUp.I.OnContinue.ToUniTask();
            if (content != null && !content.isEmpty)
            {
                await EnableHighlight();
                if (showContinue)
                {
                    await continueTask;
                }
            }
            else
            {
                TutorialPopUp.I.Hide();
            }
        }

        public async UniTask ShowPopUpWithHighlight(GameObject obj, TutorialContent content, bool showContinue)
        {
            await ShowPopUpWithHighlight(Enumerable.Repeat(obj, 1), content, showContinue);
        }

        public async UniTask ShowPopUpWithHighlight(IEnumerable<GameObject> objs, TutorialContent content, bool showContinue)
        {
            await HighlightObject(objs);

            // ShowPopUp is started but not awaited here, so the popup is positioned while its fade
            // and continue wait proceed.
            var popUpTask = ShowPopUp(content, showContinue);
            var screenCenterWorldPos = (Vector2) ComponentUtil.ScreenToWorldPoint(new Vector2(Screen.width / 2, Screen.height / 2));
            var focusRect = GetGameObjectsRect(objs);
            // When no target has a valid rect, the focus becomes a zero-size rect at the screen
            // centre, which gives a zero offset below.
            if (!focusRect.IsValid())
            {
                focusRect = new Rect(screenCenterWorldPos, Vector2.zero);
            }

            var popUpTransform = TutorialPopUp.I.GetComponent<RectTransform>();
            var popUpRect = popUpTransform.GetRect(false);

            // Points from the focus towards the screen centre; a target exactly at the centre
            // normalizes to zero and is replaced by right.
            var direction = (screenCenterWorldPos - focusRect.center);
            direction.Normalize();
            if (direction == Vector2.zero) direction = Vector2.right;
            var offset = new Vector2();
            if (focusRect.size.x == 0 || focusRect.size.y == 0)
            {
                offset.x = 0;
                offset.y = 0;
            }
            else if (Mathf.Abs(direction.x * (focusRect.size.y + popUpRect.size.y)) >= Mathf.Abs((focusRect.size.x + popUpRect.size.x) * direction.y))
            {
                offset.x = focusRect.size.x / 2 + popUpRect.size.x / 2;
                if (direction.x < 0) offset.x *= -1;
                offset.y = offset.x * direction.y / direction.x;
            }
            else
            {
                offset.y = focusRect.size.y / 2 + popUpRect.size.y / 2;
                if (direction.y < 0) offset.y *= -1;
                offset.x = offset.y * direction.x / direction.y;
            }

            var position = focusRect.center + offset;

            // The world position is converted into the parent's local space, falling back to the
            // popup's own transform.
            popUpTransform.anchoredPosition = (Vector2)
                ComponentUtil.WorldPointToLocal(position, popUpTransform.parent.GetComponent<RectTransform>() ?? popUpTransform);
            await popUpTask;
        }

        public void HidePopUp()
        {
            TutorialPopUp.I.Hide();
        }

        /// <summary>
        /// Force-pause is turned on before the mask fades to full alpha over 0.3 seconds; SetLink
        /// ties the tween to the mask object's lifetime.
        /// </summary>
        public async UniTask EnableHighlight()
        {
            SingletonSO<GlobalRef>.I.ToggleForcePause(true);
            focusMask.gameObject.SetActive(true);
            await focusMask.DOFade(1, 0.3f).SetLink(focusMask.gameObject);
        }

        public Rect GetGameObjectsRect(IEnumerable<GameObject> objs)
        {
            // Null entries are mapped to MathUtil.InvalidRect before the per-object world rects
            // are combined with UnionRects.
            return objs.Select(obj => obj == null ? MathUtil.InvalidRect : obj.transform.GetRect(true)).UnionRects();
        }

        public async UniTask HighlightObject(GameObject obj)
        {
            await HighlightObject(Enumerable.Repeat(obj, 1));
        }

        public async UniTask HighlightObject(IEnumerable<GameObject> objs)
        {
            await HighlightObject(GetGameObjectsRect(objs));
        }

        /// <summary>
        /// An invalid target rect falls back to a zero-size rect at the screen centre's world
        /// position.
        /// </summary>
        public async UniTask HighlightObject(Rect targetSizeWorld)
        {
            await EnableHighlight();
            var worldPos = (Vector2) ComponentUtil.ScreenToWorldPoint(new Vector2(Screen.width / 2, Screen.height / 2));
            var focusTransform = focusMask.GetComponent<RectTransform>();
            var targetSize = targetSizeWorld.IsValid() ? targetSizeWorld.WorldRectToLocal(focusTransform.parent as RectTransform ?? focusTransform) : new Rect(worldPos, Vector2.zero);
            // A collapsed mask is first placed at the target centre so that it grows in place
            // instead of sliding in from its last position.
            if (focusTransform.sizeDelta == Vector2.zero)
            {
                focusTransform.anchoredPosition = targetSize.center;
            }

            // Position and size tween together over 0.3 seconds, and the await ends when both
            // finish.
            var seq = DOTween.Sequence().SetLink(focusTransform.gameObject);
            seq.Join(focusTransform.DOAnchorPos(targetSize.center, 0.3f).SetLink(focusTransform.gameObject));
            seq.Join(focusTransform.DOSizeDelta(targetSize.size, 0.3f).SetLink(focusTransform.gameObject));
            await seq;
        }

        /// <summary>
        /// Reverses EnableHighlight: the popup is hidden and the mask fades out. The mask's size is
        /// reset to zero so the next highlight snaps into place, and force-pause is released last.
        /// </summary>
        public async UniTask DisableHighlight()
        {
            HidePopUp();
            await focusMask.DOFade(0, 0.3f).SetLink(focusMask.gameObject);
            focusMask.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            focusMask.gameObject.SetActive(false);
            SingletonSO<GlobalRef>.I.ToggleForcePause(false);
        }
    }
}
