using I2.Loc;
using UnityEngine;
using XNode;

/// <summary>
/// A dish: the end of a recipe chain. The item reaching its input is put on the tray as this dish,
/// which customers order and pay its price for.
/// </summary>
public class FinalNode : Node, ILockableWiki
{
    [Input] public ItemData input;
    public Sprite sprite;
    public float difficulty;
    public int price;
    public DishGroup group;
    public LocalizedString button;
    [SerializeField] private string guid;

    public string Guid => guid;

    public NodePort GetInputP() => GetInputPort(nameof(input));
}
