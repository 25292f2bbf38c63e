using System;
using UnityEngine;

/// <summary>
/// The item a recipe port carries, as the player sees it on stations, the tray and the recipe
/// visual.
/// </summary>
[Serializable]
public class ItemData
{
    public Sprite sprite;
}
