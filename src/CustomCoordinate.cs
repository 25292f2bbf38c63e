using UnityEngine;

/// <summary>
/// An object's place in game coordinates: x and y on the floor, z the height above it. The
/// transform shows it in the world raised by its height, at (x, y + z, z).
/// </summary>
public class CustomCoordinate : MonoBehaviour
{
    public Vector3 position
    {
        get => WorldToGameCoordinate(transform.position);
        set => transform.position = GameToWorldCoordinate(value);
    }

    public static Vector3 WorldToGameCoordinate(Vector3 world)
    {
        return new Vector3(world.x, world.y - world.z, world.z);
    }

    public static Vector3 GameToWorldCoordinate(Vector3 game)
    {
        return new Vector3(game.x, game.y + game.z, game.z);
    }

    public void SetTo(Vector3 target)
    {
        position = target;
    }

    public void SetTo(CustomCoordinate target)
    {
        position = target.position;
    }

    public void SetToWorld(Transform target)
    {
        SetToWorld(target.position);
    }

    public void SetToWorld(Vector3 target)
    {
        transform.position = target;
    }
}
