using System.Collections.Generic;
using Core.Dish;
using Core.Words.Generator;
using UnityEngine;
using XNode;

/// <summary>
/// A station's item in the recipe graph; stations (ItemPicker) show it and type its word. Output i
/// is the item the station gives. A Process station cooks the raw item of input i into output i, a
/// Stack station holds a count refilled through its inputs, a Permanent one always has its items
/// (a leaf of the recipe), and an Unavailable one takes nothing. Each value below is read through
/// its modifier, which upgrades combine onto and ResetMod clears.
/// </summary>
public class ItemNode : Node
{
    public enum ItemType
    {
        Unavailable,
        Process,
        Stack,
        Permanent
    }

    /// <summary>
    /// Multiple keeps the chef picking while he has nothing else queued.
    /// </summary>
    public enum PickupType
    {
        Single,
        Multiple
    }

    [Input(dynamicPortList = true)] public List<ItemData> input = new List<ItemData>();
    [Output(dynamicPortList = true)] public List<ItemData> output = new List<ItemData>();

    public ItemType itemType = ItemType.Permanent;
    public PickupType pickupType;
    public Sprite mainSprite;
    [SerializeReference] public ITextGenerator textGenerator;

    [SerializeField] private float _processTime;
    [SerializeField] private float _burnTime;
    [SerializeField] private int _maxStack;
    [SerializeField] private int _initStack;
    [SerializeField] private int _addStack = 1;
    [SerializeField] private NumberModifier _prepareDurationMod = new NumberModifier();

    public NumberModifier processTimeMod = new NumberModifier();
    public NumberModifier burnTimeMod = new NumberModifier();
    public NumberModifier maxStackMod = new NumberModifier();
    public NumberModifier initStackMod = new NumberModifier();
    public NumberModifier addStackMod = new NumberModifier();
    public NumberModifier prepareDurationModMod = new NumberModifier();

    public float processTime => processTimeMod.Apply(_processTime);

    /// <summary>
    /// The running side quest's burn time modifier applies on top of the upgrades.
    /// </summary>
    public float burnTime => burnTimeMod.Combine(SingletonMB<SideQuestManager>.EI?.burnTimeMod).Apply(_burnTime);

    public int maxStack => maxStackMod.Apply(_maxStack);
    public int initStack => initStackMod.Apply(_initStack);
    public int addStack => addStackMod.Apply(_addStack);

    /// <summary>
    /// Applied by GameBalance to the base prepare time.
    /// </summary>
    public NumberModifier prepareDurationMod => _prepareDurationMod.Combine(prepareDurationModMod);

    public void ResetMod()
    {
        processTimeMod = new NumberModifier();
        burnTimeMod = new NumberModifier();
        maxStackMod = new NumberModifier();
        initStackMod = new NumberModifier();
        addStackMod = new NumberModifier();
        prepareDurationModMod = new NumberModifier();
    }

    public NodePort GetInputP(int index) => GetInputPort("input " + index);

    public NodePort GetOutputP(int index) => GetOutputPort("output " + index);

    public ItemData GetInputItemData(int index) => input[index];

    public ItemData GetOutputItemData(int index) => output[index];

    public override object GetValue(NodePort port) => output[port.GetIndex()];

    /// <summary>
    /// The connected input that output port's item comes from; a Permanent item has none.
    /// </summary>
    public IEnumerable<NodePort> GetInputPsFromOutputP(NodePort outputPort)
    {
        var inputP = GetInputP(outputPort.GetIndex());
        if (itemType != ItemType.Permanent && inputP != null && inputP.IsConnected)
            yield return inputP;
    }

    public IEnumerable<ItemPicker> GetItemPickers() => SingletonMB<CookingManager>.I.GetItemPickers(this);
}
