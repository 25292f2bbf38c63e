using UnityEngine;

/// <summary>
/// A place customers can be seated at. Story scripts occupy it to keep gameplay off it.
/// </summary>
public class Seat : MonoBehaviour
{
    public bool available = true;
}
