using System.Collections.Generic;
using System.Linq;
using XNode;

/// <summary>
/// Combines a base item with one ingredient: the item reaching init starts the combination, and
/// ingredient i then turns it into output i.
/// </summary>
public class CombinerNode : Node
{
    [Input] public ItemData init;
    [Input(dynamicPortList = true)] public List<ItemData> input = new List<ItemData>();
    [Output(dynamicPortList = true)] public List<ItemData> output = new List<ItemData>();

    public NodePort GetInitP() => GetInputPort(nameof(init));

    public NodePort GetInputP(int index) => GetInputPort("input " + index);

    public NodePort GetOutputP(int index) => GetOutputPort("output " + index);

    public NodePort GetInputPFromOutputP(NodePort outputPort) => GetInputP(outputPort.GetIndex());

    public override object GetValue(NodePort port) => output[port.GetIndex()];

    /// <summary>
    /// Whether the item node's station feeds one of the ingredient inputs, so picking from it can
    /// finish this combination.
    /// </summary>
    public bool IsItemNodePossible(ItemNode itemNode)
    {
        return Enumerable.Range(0, input.Count).Any(i => GetInputP(i).GetConnections().Any(port => port.node == itemNode));
    }
}
