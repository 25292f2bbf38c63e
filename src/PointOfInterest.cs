using UnityEngine;

/// <summary>
/// A spot an actor walks to: the way it faces on arrival, and the height it sits at when the spot
/// is a seat.
/// </summary>
public class PointOfInterest : MonoBehaviour
{
    public enum StopDirection
    {
        None,
        Left,
        Right
    }

    public StopDirection stopDirection;
    public bool isSeat;
    public float seatHeight;
}
