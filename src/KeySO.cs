using UnityEngine;

/// <summary>
/// A named switch a level type offers beside its dishes (a station, a minigame, a feature); a level
/// turns it on in its soKeys, and RestaurantManager.IsObjectActive reports it.
/// </summary>
public class KeySO : ScriptableObject
{
}
