using UnityEngine;

/// <summary>
/// A family of dishes (pizza, noodle, ...). Levels weight their dish choices by group, and the wiki
/// unlocks a group once one of its dishes is offered.
/// </summary>
public class DishGroup : ScriptableObject, ILockableWiki
{
    [SerializeField] private string guid;

    public string Guid => guid;
}
