/*
 * Swaps the `Image`'s material for `swapMaterial` while active and puts the earlier material back
 * when deactivated.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Image))]
public class MaterialSwapper : MonoBehaviour
{
    [SerializeField]
    private bool _active;
    public bool active
    {
        get => _active;
        set
        {
            // Skipping repeated assignments keeps a second activation from storing `swapMaterial`
            // as the original.
            if (_active == value)
            {
                return;
            }
            _active = value;
            UpdateDisplay();
        }
    }
    public Material swapMaterial;

    [SerializeField]
    [HideInInspector]
    private Material originalMaterial;

    private void UpdateDisplay()
    {
        var image = GetComponent<Image>();

        if (active)
        {
            originalMaterial = image.material;
            image.material = swapMaterial;
        }
        else
        {
            // Restores only if the swap is still showing, leaving any material assigned elsewhere
            // in the meantime.
            if (image.material == swapMaterial)
            {
                image.material = originalMaterial;
            }
        }
    }
}
