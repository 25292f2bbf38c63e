using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

/// <summary>
/// A kind of customer. foodDifficulty is the range of dish difficulty it orders from, placed
/// against the other kinds of the level. eatDurationMod scales its patience, bonusTipsMod its tips. A forget-dish kind
/// hides its order shortly after showing it; an any-dish kind takes whatever dish the tray holds.
/// </summary>
public class CustomerTypeSO : ScriptableObject, ILockableWiki
{
    [SerializeField] private string guid;
    public LocalizedString button;
    public List<Sprite> sprites = new List<Sprite>();
    public Vector2 foodDifficulty = new Vector2(0, 1);
    public NumberModifier eatDurationMod = new NumberModifier();
    public float bonusTips = 1;
    public NumberModifier bonusTipsMod = new NumberModifier();
    public bool forgetDish;
    public bool anyDish;

    public string Guid => guid;

    /// <summary>
    /// The full tip, as level goals count it.
    /// </summary>
    public float BonusTipsWithoutModifier => bonusTips;

    public float BonusTips => bonusTipsMod.Apply(bonusTips);
}
