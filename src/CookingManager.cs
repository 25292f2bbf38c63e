/*
 * Routes an item coming out of a node-graph output port to the first connected place that accepts
 * it: a tray final node, an item picker station, a mini-game, or a combiner recipe. TryProcessItem
 * runs in three modes, real, preview and side-effect-free checking, and recurses through combiner
 * and mini-game outputs so that an item is only taken when its result has somewhere to go. Real
 * play and preview each keep their own active combiner, and the running mini-game is held here
 * too. The TryCancelItem overloads walk the graph upstream to give an item back, and
 * TryUndoPreview reverts preview placements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Dish;
using Core.MiniGame;
using Cysharp.Threading.Tasks;
using HighlightPlus;
using RS;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using XNode;

public class CookingManager : SingletonSceneMB<CookingManager>
{
    // Events

    public UnityEvent OnStateChanged = new UnityEvent();

    public UnityEvent OnMiniGameStart = new UnityEvent();
    public UnityEvent OnMiniGameNextStep = new UnityEvent();
    public UnityEvent<int> OnMiniGameSuccess = new UnityEvent<int>(); // Output index at Source
    public UnityEvent OnMiniGameFailure = new UnityEvent();
    public UnityEvent<int> OnMiniGameStop = new UnityEvent<int>(); // Output index at Source (negative for failure)


    // Refs

    public bool retryMiniGame;

    /// <summary>
    /// Combiner whose init input holds an item in real play and which waits for an item on one of
    /// its other inputs; preview keeps its own in activeCombinerPreview, so previewing never moves
    /// the real recipe.
    /// </summary>
    public CombinerNode activeCombiner { get; private set; }
    public CombinerNode activeCombinerPreview { get; private set; }

    public Core.MiniGame.MiniGame activeMiniGame { get; private set; }

    public MiniGameNode activeMiniGameNode { get; private set; }


    // Getters

    public IEnumerable<ItemPicker> GetItemPickers(ItemNode itemNode)
    {
        // Scans the whole scene on every call and keeps only pickers bound to this exact node.
        return FindObjectsOfType<ItemPicker>().Where(itemPicker => itemPicker.itemNode == itemNode);
    }

    // Logic

    public void ProcessItem(NodePort trayItem)
    {
        TryProcessItem(trayItem);
    }

    /// <summary>
    /// Cancels the item sitting on the active combiner's init input, then clears that combiner;
    /// with updateVisual false the recipe visualizer and tray preview are left alone so the caller
    /// can decide, as TryProcessItem does when it swaps recipes.
    /// </summary>
    public void TryCancelItem(bool isPreview = false, bool updateVisual = true)
    {
        // A CombinerNode binds to the Node overload with outputIndex -1, so only its init input is
        // cancelled; a null combiner returns there at once.
        TryCancelItem(isPreview ? activeCombinerPreview : activeCombiner, isPreview);
        if (!isPreview)
        {
            activeCombiner = null;
            if (updateVisual)
            {
                Chef.I.recipeVisualizer.Hide();
                Tray.I.previewCurrentItem = null;
            }
        }
        else
        {
            activeCombinerPreview = null;
            if (updateVisual)
                Tray.I.previewCurrentItem = null;
        }
    }

    /// <summary>
    /// Follows the input back to the output port that feeds it and cancels at that source node,
    /// passing the source's output index so it knows which of its outputs to undo.
    /// </summary>
    public void TryCancelItem(NodePort inputPort, bool isPreview = false)
    {
        if (inputPort == null) return;
        if (inputPort.Connection == null) return;

        TryCancelItem(inputPort.Connection.node, isPreview, inputPort.Connection.GetIndex());
    }

    /// <summary>
    /// Walks upstream by node type until it reaches an item node or an unconnected port: final
    /// nodes and mini-games pass on to their input, item nodes ask each bound picker to take the
    /// item back and stop at the first that does, and combiners cancel their init input plus, when
    /// an output index is known, the side input that produced it.
    /// </summary>
    public void TryCancelItem(Node node, bool isPreview = false, int outputIndex = -1)
    {
        if (node == null) return;

        switch (node)
        {
            case FinalNode otherFinalNode:
                TryCancelItem(otherFinalNode.GetInputP(), isPreview);
                return;
            case ItemNode otherItemNode:
                foreach (var itemPicker in otherItemNode.GetItemPickers())
                {
                    if (itemPicker.TryCancelItem(outputIndex, isPreview)) return;
                }
                break;
            case MiniGameNode otherMiniGameNode:
                // The mini-game maps the output index back to the input that produced it, so
                // cancelling a mini-game result gives back the item that went into the mini-game.
                TryCancelItem(otherMiniGameNode.GetInputPFromOutput(outputIndex), isPreview);
                return;
            case CombinerNode combinerNode:
                TryCancelItem(combinerNode.GetInitP(), isPreview);
                if (outputIndex != -1)
                    TryCancelItem(combinerNode.GetInputP(outputIndex), isPreview);
                break;
        }
    }


    /// <summary>
    /// Real, committing call with the item jump starting at the world origin.
    /// </summary>
    public bool TryProcessItem(NodePort port)
    {
        return TryProcessItem(port, false, false, Vector3.zero);
    }
    public bool TryProcessItem(NodePort port, Vector3 source)
    {
        return TryProcessItem(port, false, false, source);
    }
    /// <summary>
    /// With onlyChecking it only reports whether some connection would accept the item and changes
    /// nothing; with isPreview it updates only preview state and never animates; otherwise it
    /// commits and starts the jump animation. Returns true when a connection accepted. beforeJump
    /// is awaited before this item's jump, which lets a chained call wait for the previous
    /// animation.
    /// </summary>
    public bool TryProcessItem(NodePort port, bool isPreview = false, bool onlyChecking = false, Vector3 source = default, UniTask beforeJump = default)
    {
        // Anything that isn't ItemData, including null, yields false before any state is touched.
        var itemData = port.GetOutputValue() as ItemData;
        if (itemData == null) return false;

        bool combinerCancelled = false;

        if (!onlyChecking)
        {
            // A pending recipe whose combiner isn't among the nodes connected to this item's node
            // is abandoned first; hiding its visuals is deferred through combinerCancelled until
            // the item is actually delivered, and a later combiner hit clears the flag so the new
            // recipe's visualizer stays shown.
            if (!isPreview && activeCombiner != null)
            {
                var allNodes = port.node.GetAllConnectedNodes();
                if (!allNodes.Contains(activeCombiner))
                {
                    TryCancelItem(isPreview, false);
                    combinerCancelled = true;
                }

            }else if (isPreview && activeCombinerPreview != null)
            {
                var allNodes = port.node.GetAllConnectedNodes();
                if (!allNodes.Contains(activeCombinerPreview))
                {
                    TryCancelItem(isPreview, false);
                }
            }
        }

        // Set only by a combiner hit: delayedAction runs inside SendingItem after the jump, and
        // actionAfter receives the running send task so the combined output can chain its own send
        // onto it.
        Action<UniTask> actionAfter = null;

        Func<UniTask> delayedAction = null;
        var needJump = true;

        // Jump target; stays at negative infinity unless a branch below sets it.
        var receiverPosition = Vector3.negativeInfinity;
        bool res = false;

        var connections = port.GetConnections();
        // Orders targets: final node 0, item node 1, mini-game 2, combiner side input 3, combiner
        // init input 4, anything else 5. Because the loop stops at the first success, connections
        // [combiner init, final] try the final node first, so filling an order beats starting a
        // recipe.
        connections.Sort((a, b) =>
        {
            int aP = 5;
            switch (a?.node)
            {
                case FinalNode: aP = 0; break;
                case ItemNode: aP = 1; break;
                case MiniGameNode: aP = 2; break;
                case CombinerNode combinerNode:
                    if (a != combinerNode.GetInitP()) aP = 3;
                    else aP = 4;
                    break;
            }
            int bP = 5;
            switch (b?.node)
            {
                case FinalNode: bP = 0; break;
                case ItemNode: bP = 1; break;
                case MiniGameNode: bP = 2; break;
                case CombinerNode combinerNode:
                    if (b != combinerNode.GetInitP()) bP = 3;
                    else bP = 4;
                    break;
            }
            return aP - bP;
        });
        foreach (NodePort conn in connections)
        {
            var nextProcessNode = conn?.node;
            if (conn == null || nextProcessNode == null) continue;

            switch (nextProcessNode)
            {
                case FinalNode finalNode:
                    if (!onlyChecking && !isPreview)
                        receiverPosition = Tray.I.GetReceivePosition(finalNode);
                    res = Tray.I.TryProcessItem(finalNode, isPreview,  onlyChecking);
                    break;
                case CombinerNode combiner:
                    // The init input always accepts, even when checking. In a real run newCancel
                    // is true when the item didn't itself come out of a combiner: the old recipe
                    // is dropped and the visualizer plays the new ingredient after the jump. An
                    // item coming out of a combiner chains into this recipe instead and skips the
                    // jump.
                    if (conn == combiner.GetInitP())
                    {
                        if (!onlyChecking)
                        {
                            combinerCancelled = false;
                            Tray.I.previewCurrentItem = itemData;

                            bool newCancel = port.node is not CombinerNode;

                            if (isPreview)
                            {
                                if (newCancel)
                                    TryCancelItem(isPreview, false);

                                activeCombinerPreview = combiner;
                            }
                            else
                            {
                                if (newCancel)
                                {
                                    TryCancelItem(isPreview, false);

                                    delayedAction = async () =>
                                    { await Chef.I.recipeVisualizer.Play(itemData.sprite); };
                                }
                                else
                                {
                                    needJump = false;
                                }
                                
                                activeCombiner = combiner;
                                receiverPosition = Chef.I.recipeVisualizer.leftImage.GetImagePivotWorld(itemData.sprite);
                                Chef.I.recipeVisualizer.Show();
                            }
                        }

                        res = true;
                        break;
                    }
                    // A side input only counts for the combiner active in the same mode; otherwise
                    // this connection is skipped and the loop goes on.
                    if (!isPreview && activeCombiner != combiner || isPreview &&  activeCombinerPreview != combiner) break;
                    // Side input i yields output i, the combined item.
                    var outputPort = combiner.GetOutputP(conn.GetIndex());
                    // The state changes only once the combined output is known to have somewhere
                    // to go, checked without side effects.
                    if (!onlyChecking && TryProcessItem(outputPort, isPreview, true))
                    {
                        combinerCancelled = false;
                        Tray.I.previewCurrentItem = null;
                        if (isPreview)
                        {
                            activeCombinerPreview = null;
                        }
                        else
                        {
                            // The visualizer is hidden afterwards only when the output doesn't
                            // feed another combiner and no new recipe has started by then.
                            bool isEnd = outputPort.Connection?.node is not CombinerNode;
                            delayedAction = async () =>
                            {
                                await Chef.I.recipeVisualizer.Play(itemData.sprite, outputPort.GetOutputValue<ItemData>().sprite);
                                if (isEnd && activeCombiner == null)
                                    Chef.I.recipeVisualizer.Hide();
                            };

                            // The follow-up real call starts at the visualizer's left image and
                            // gets this item's send task as beforeJump, so the combined item jumps
                            // only after this jump and the recipe animation end.
                            actionAfter = task =>
                                TryProcessItem(outputPort, isPreview, onlyChecking, Chef.I.recipeVisualizer.leftImage.GetImagePivotWorld(), task);

                            activeCombiner = null;
                            receiverPosition =
                                Chef.I.recipeVisualizer.rightImage.GetImagePivotWorld(itemData.sprite);
                        }
                    }
                    // In real runs this is only a check, because the real send happens through
                    // actionAfter; in preview the output is previewed straight away unless the
                    // whole call is checking.
                    res = TryProcessItem(outputPort, isPreview, isPreview ? onlyChecking : true);
                    break;
                case ItemNode itemNode:
                    var itemPickers = itemNode.GetItemPickers();
                    switch (itemNode.itemType)
                    {
                        case ItemNode.ItemType.Unavailable:
                            res = false;
                            break;
                        case ItemNode.ItemType.Process:
                            foreach (var itemPicker in itemPickers)
                            {
                                // The connection's index is the item node input the item arrives
                                // on; the first picker that takes it wins.
                                if (itemPicker.TryPutItem(conn.GetIndex(), isPreview, onlyChecking))
                                {
                                    if (!onlyChecking)
                                        receiverPosition = itemPicker.transform.position;
                                    res = true;
                                    break;
                                }
                            }
                            break;
                        case ItemNode.ItemType.Stack:
                            foreach (var itemPicker in itemPickers)
                            {
                                // Stack nodes add itemNode.addStack to a picker's stack instead of
                                // placing the item.
                                if (itemPicker.TryAddStack(itemNode.addStack, isPreview, onlyChecking))
                                {
                                    receiverPosition = itemPicker.transform.position;
                                    res = true;
                                    break;
                                }
                            }
                            break;
                    }
                    break;
                case MiniGameNode miniGameNode:
                    // The item is accepted only if at least one mini-game output for this input
                    // can pass its result on, checked without side effects. The item doesn't jump;
                    // a real run spawns the mini-game, whose stop handler routes the result later.
                    List<NodePort> outConnections = miniGameNode.GetOutputPsFromInput(conn.GetIndex());
                    res = false;
                    foreach (NodePort cOut in outConnections)
                    {
                        res = res || TryProcessItem(cOut, isPreview, true);
                        if (res) break;
                    }

                    if (res && !onlyChecking && !isPreview)
                    {
                        SpawnMiniGame(miniGameNode, conn, isPreview, onlyChecking, source);
                    }

                    needJump = false;
                    break;
                default:
                    continue;
            }
            if (res) break;
        }

        // Checking never reaches here. Real runs clean up an abandoned recipe's visuals and start
        // sending; preview only fires OnStateChanged.
        if (res && !onlyChecking)
        {
            if (!isPreview)
            {
                if (combinerCancelled)
                {
                    Chef.I.recipeVisualizer.Hide();
                    Tray.I.previewCurrentItem = null;
                }

                // Waits for beforeJump (the default task is already complete), jumps the sprite
                // from source to receiverPosition when needed, then runs delayedAction. It is
                // started without awaiting, so TryProcessItem returns before the animation ends.
                async UniTask SendingItem()
                {
                    await beforeJump;

                    if (needJump)
                    {
                        await ItemJumpManager.I.DoJumpItemAsync(itemData.sprite, source, receiverPosition, false);
                    }


                    if (delayedAction != null)
                        await delayedAction();
                }

                var sendingItemTask = SendingItem();
                // Called straight away with the task still running, so the follow-up call changes
                // state now but animates later.
                actionAfter?.Invoke(sendingItemTask);
            }

            OnStateChanged.Invoke();
        }

        return res;
    }

    /// <summary>
    /// Mirrors TryProcessItem's target order but reverts preview placements, returning true once
    /// one is undone. A combiner init hit counts only for the preview-active combiner; a side-input
    /// hit needs its output's preview undone first, recursively. Mini-game connections never undo
    /// anything.
    /// </summary>
    public bool TryUndoPreview(NodePort port)
    {
        if(port == null)
        {
            return false;
        }
        var itemData = port.GetOutputValue() as ItemData;
        if (itemData == null) return false;

        bool res = false;

        var connections = port.GetConnections();
        connections.Sort((a, b) =>
        {
            int aP = 5;
            switch (a?.node)
            {
                case FinalNode: aP = 0; break;
                case ItemNode: aP = 1; break;
                case MiniGameNode: aP = 2; break;
                case CombinerNode combinerNode:
                    if (a != combinerNode.GetInitP()) aP = 3;
                    else aP = 4;
                    break;
            }
            int bP = 5;
            switch (b?.node)
            {
                case FinalNode: bP = 0; break;
                case ItemNode: bP = 1; break;
                case MiniGameNode: bP = 2; break;
                case CombinerNode combinerNode:
                    if (b != combinerNode.GetInitP()) bP = 3;
                    else bP = 4;
                    break;
            }
            return aP - bP;
        });
        // Undoing what came out of a combiner makes that combiner the preview's active one again,
        // so the port's own combiner is the default.
        CombinerNode cacheCombiner = port.node as CombinerNode;
        foreach (NodePort conn in connections)
        {
            var nextProcessNode = conn?.node;
            if (conn == null || nextProcessNode == null) continue;
            switch (nextProcessNode)
            {
                case FinalNode finalNode:
                    res = Tray.I.TryUndoPreview(finalNode);
                    break;
                case CombinerNode combiner:
                    var combinerInitConn = combiner.GetInitP();
                    var _ = combinerInitConn.Connection?.GetOutputValue();
                    if (conn == combinerInitConn)
                    {
                        if (activeCombinerPreview != combiner) continue;
                        res = true;
                        break;
                    }
                    var outputPort = combiner.GetOutputP(conn.GetIndex());
                    if (!TryUndoPreview(outputPort)) continue;
                    if (activeCombinerPreview != combiner) continue;
                    cacheCombiner = combiner;
                    res = true;
                    break;
                case ItemNode itemNode:
                    var itemPickers = itemNode.GetItemPickers();
                    switch (itemNode.itemType)
                    {
                        case ItemNode.ItemType.Unavailable:
                            res = false;
                            break;
                        case ItemNode.ItemType.Process:
                            foreach (var itemPicker in itemPickers)
                            {
                                if (itemPicker.TryRevertPreview(conn.GetIndex()))
                                {
                                    res = true;
                                    break;
                                }
                            }
                            break;
                        case ItemNode.ItemType.Stack:
                            foreach (var itemPicker in itemPickers)
                            {
                                if (itemPicker.TryRevertPreview())
                                {
                                    res = true;
                                    break;
                                }
                            }
                            break;
                    }
                    break;
                case MiniGameNode miniGameNode:
                    break;
                default:
                    continue;
            }
            if (res) break;
        }

        if (res)
        {
            // Restores the preview recipe: the combiner found above or the port's own, else the
            // real active combiner; the tray preview then shows the item on its init input, or
            // null.
            activeCombinerPreview = cacheCombiner;
            if (activeCombinerPreview == null)
            {
                activeCombinerPreview = activeCombiner;
            }

            Tray.I.previewCurrentItem = activeCombinerPreview?.GetInitP().Connection?.GetOutputValue() as ItemData;
        }

        // Fires even when nothing was undone.
        OnStateChanged.Invoke();

        return res;
    }


    /// <summary>
    /// The preview result is discarded.
    /// </summary>
    public void ProcessPreview(NodePort port)
    {
        TryProcessItem(port, true);
    }

    /// <summary>
    /// Relays the instance's five events to the manager's, so listeners subscribe to the manager
    /// once. On stop both active fields are cleared; a negative index is a failure that either
    /// gives back the input item or, with retryMiniGame, spawns a fresh mini-game for the same
    /// input; a non-negative index sends that output onward with the original source position.
    /// </summary>
    private void SpawnMiniGame(MiniGameNode miniGameNode, NodePort inputPort, bool isPreview = false, bool onlyChecking = false, Vector3 source = default)
    {
        activeMiniGameNode = miniGameNode;
        activeMiniGame = Instantiate(miniGameNode.miniGamePrefab);
        activeMiniGame.OnMiniGameStart.AddListener(OnMiniGameStart.Invoke);
        activeMiniGame.OnMiniGameNextStep.AddListener(OnMiniGameNextStep.Invoke);
        activeMiniGame.OnMiniGameSuccess.AddListener(OnMiniGameSuccess.Invoke);
        activeMiniGame.OnMiniGameFailure.AddListener(OnMiniGameFailure.Invoke);
        activeMiniGame.OnMiniGameStop.AddListener(OnMiniGameStop.Invoke);

        activeMiniGame.SetInputIndex(inputPort.GetIndex());

        activeMiniGame.OnMiniGameStop.AddListener((index) =>
        {
            activeMiniGameNode = null;
            activeMiniGame = null;

            if (index < 0)
            {
                if (!retryMiniGame)
                {
                    TryCancelItem(inputPort);

                    return;
                }

                SpawnMiniGame(miniGameNode, inputPort, isPreview, onlyChecking, source);
            }
            else
            {
                TryProcessItem(miniGameNode.GetOutputP(index), isPreview, onlyChecking, source);
            }
        });
    }

    public void DropEverything()
    {
        // The combiners' items are not given back here; only the references are cleared.
        activeCombiner = null;
        activeCombinerPreview = null;

        // Failing the running mini-game fires its stop handler, which clears activeMiniGame and
        // cancels its input; retryMiniGame is off meanwhile, so no new mini-game is spawned.
        bool retry = retryMiniGame;
        retryMiniGame = false;
        activeMiniGame?.InvokeFailure();
        retryMiniGame = retry;
        activeMiniGameNode = null;

        OnStateChanged.Invoke();
    }
}
