using System.Collections.Generic;
using System.Linq;
using XNode;

/// <summary>
/// A recipe step played as a minigame: the item reaching input i spawns miniGamePrefab, and the
/// output index it succeeds with is sent on. The prefab's input-to-output mapping says which outputs
/// each input can end in; without one, any output can follow input 0.
/// </summary>
public class MiniGameNode : Node
{
    public Core.MiniGame.MiniGame miniGamePrefab;
    [Input(dynamicPortList = true)] public List<ItemData> input = new List<ItemData>();
    [Output(dynamicPortList = true)] public List<ItemData> output = new List<ItemData>();

    public NodePort GetInputP(int index) => GetInputPort("input " + index);

    public NodePort GetOutputP(int index) => GetOutputPort("output " + index);

    public NodePort GetInputPFromOutput(int outputIndex) => GetInputP(miniGamePrefab.GetInputFromOutput(outputIndex));

    public NodePort GetInputPFromOutputP(NodePort outputPort) => GetInputPFromOutput(outputPort.GetIndex());

    public List<NodePort> GetOutputPsFromInput(int inputIndex)
    {
        var outputs = miniGamePrefab.GetOutputsFromInput(inputIndex) ?? Enumerable.Range(0, output.Count).ToList();
        return outputs.Select(GetOutputP).ToList();
    }

    public override object GetValue(NodePort port) => output[port.GetIndex()];
}
