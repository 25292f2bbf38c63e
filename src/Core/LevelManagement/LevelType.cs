/*
 * Configures one kind of level: its scene, music, recipe graph, upgrades, dine-in and take-out
 * maxima, artwork, layout groups and the progression curves for dine-in, take-out, mouse and
 * endless rates. The recipe methods walk the xNode graph backwards from a FinalNode. Each input
 * port is followed to the output port it connects to, and that port's node and index decide which
 * of the node's inputs is visited next. GetAllNodes uses this walk to collect a dish's nodes, and
 * GetAllPossibleDish uses a parallel walk to keep only dishes whose chain can be built from a
 * given set of items.
 */
namespace Core.LevelManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Eflatun.SceneReference;
    using FMODUnity;
    using UnityEngine;
    using XNode;

    [CreateAssetMenu(fileName = "LevelType", menuName = "Level Type")]
    public class LevelType : ScriptableObject
    {
        public SceneReference scene;
        public List<KeySO> keySOs = new();
        public EventReference bgm;
        public RecipeSceneGraph recipe;
        public UpgradeData upgradeData;
        public int maxDineIn = 2;
        public int maxTakeOut = 2;
        public Sprite bookImage;
        public Sprite bookImageOpen;
        public Sprite foodImage;
        public Sprite menuImage;
        public List<BaseLevelSelectionGroup> levelLayout = new();

        /// <summary>
        /// Returns the keySOs list itself; subclasses can override it to supply a different set.
        /// </summary>
        public virtual IEnumerable<ScriptableObject> GetSOs()
        {
            return this.keySOs;
        }

        public ProgressionCurve dineInRate;
        public ProgressionCurve dineInCount;
        public ProgressionCurve dineInDish;

        public ProgressionCurve takeOutRate;
        public ProgressionCurve takeOutCount;
        public ProgressionCurve takeOutDish;

        public ProgressionCurve mouseRate;

        public ProgressionCurve endlessDineInRate;
        public ProgressionCurve endlessTakeOutRate;

        /// <summary>
        /// Returns every final node of the recipe, with no item filtering.
        /// </summary>
        public IEnumerable<FinalNode> GetAllPossibleDish()
        {
            return this.recipe.finalNodes;
        }

        /// <summary>
        /// A missing recipe gives an empty list. The Where is deferred, so items is read only when
        /// the result is enumerated. A dish is kept only if PortIsAvailable finds its whole input
        /// chain reachable from items.
        /// </summary>
        public IEnumerable<FinalNode> GetAllPossibleDish(IEnumerable<ScriptableObject> items)
        {
            if (this.recipe == null)
            {
                return new List<FinalNode>();
            }

            return this.recipe.finalNodes.Where(finalNode => PortIsAvailable(finalNode.GetInputP().Connection, items));
        }

        /// <summary>
        /// The dish itself comes first, followed by everything reached from its input.
        /// </summary>
        public static IEnumerable<Node> GetAllNodes(FinalNode finalNode)
        {
            return Enumerable.Empty<Node>()
                .Append(finalNode)
                .Concat(GetAllDeps(finalNode.GetInputP().Connection));
        }

        /// <summary>
        /// Builds a deferred sequence in which nodes reached along more than one path are not
        /// deduplicated, so they appear once per path. A null port, such as an unconnected input,
        /// ends that branch without adding anything.
        /// </summary>
        public static IEnumerable<Node> GetAllDeps(NodePort nodePort)
        {
            var result = Enumerable.Empty<Node>();
            if (nodePort == null)
            {
                return result;
            }

            if (nodePort.IsInput)
            {
                return GetAllDeps(nodePort.Connection);
            }

            // The index of the output port picks the matching input on item and combiner nodes, so
            // only the input paired with this output is followed.
            var index = nodePort.GetIndex();
            var node = nodePort.node;
            result = result.Append(node);
            // Node types not listed here are added to the result but not walked further.
            switch (node)
            {
                case FinalNode finalNode:
                    result = result.Concat(GetAllDeps(finalNode.GetInputP().Connection));
                    break;
                case ItemNode itemNode:
                    // Permanent items are leaves, so their inputs are not walked.
                    if (itemNode.itemType == ItemNode.ItemType.Permanent)
                    {
                        break;
                    }

                    result = result.Concat(GetAllDeps(itemNode.GetInputP(index)?.Connection));
                    break;
                case CombinerNode combinerNode:
                    // Combiners depend on both their init input and the indexed input, so both
                    // branches are collected.
                    result = result.Concat(GetAllDeps(combinerNode.GetInitP().Connection));
                    result = result.Concat(GetAllDeps(combinerNode.GetInputP(index)?.Connection));
                    break;
                case MiniGameNode miniGameNode:
                    result = result.Concat(GetAllDeps(miniGameNode.GetInputPFromOutputP(nodePort).Connection));
                    break;
            }

            return result;
        }

        /// <summary>
        /// Mirrors GetAllDeps but answers whether the chain can be built. Any null port, unlisted
        /// node type or item missing from items makes the result false.
        /// </summary>
        private static bool PortIsAvailable(NodePort nodePort, IEnumerable<ScriptableObject> items)
        {
            if (nodePort == null)
            {
                return false;
            }

            if (nodePort.IsInput)
            {
                return PortIsAvailable(nodePort.Connection, items);
            }

            var index = nodePort.GetIndex();
            var node = nodePort.node;
            switch (node)
            {
                case ItemNode itemNode:
                    if (!items.Contains(itemNode))
                    {
                        return false;
                    }

                    // A permanent item found in items satisfies its branch on its own. Other items
                    // also need their own input chain, and an item with no input at this index
                    // fails.
                    if (itemNode.itemType == ItemNode.ItemType.Permanent)
                    {
                        return true; 
                    }
                    
                    return PortIsAvailable(itemNode.GetInputP(index)?.Connection, items);
                case CombinerNode combinerNode:
                    // Both the init branch and the indexed input must be available. The init check
                    // runs first, so a failure there skips the indexed input.
                    if (!PortIsAvailable(combinerNode.GetInitP().Connection, items))
                    {
                        return false;
                    }

                    return PortIsAvailable(combinerNode.GetInputP(index)?.Connection, items);
                case FinalNode finalNode:
                    return PortIsAvailable(finalNode.GetInputP().Connection, items);
                case MiniGameNode miniGameNode:
                    return PortIsAvailable(miniGameNode.GetInputPFromOutputP(nodePort)?.Connection, items);
                default:
                    return false;
            }
        }
    }
}
