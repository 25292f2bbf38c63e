using UnityEngine;

/// <summary>
/// Marks the restaurant's entrance, where customers and rats come in and leave.
/// </summary>
public class Door : MonoBehaviour
{
}
