using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites and prefabs that story commands name by their asset name. A missing name gives null.
/// </summary>
public class SpriteLibrary : ScriptableObject
{
    public List<Sprite> sprites = new();
    public List<GameObject> prefabs = new();

    public Sprite GetSprite(string spriteName)
    {
        return sprites.Find(sprite => sprite.name == spriteName);
    }

    public GameObject GetPrefab(string prefabName)
    {
        return prefabs.Find(prefab => prefab.name == prefabName);
    }
}
