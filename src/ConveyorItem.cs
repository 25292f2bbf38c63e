/*
 * Holds a serialized UI Image and exposes it read-only through the Image property.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConveyorItem : MonoBehaviour
{
    [SerializeField]
    private Image image;
    public Image Image => image;
}
