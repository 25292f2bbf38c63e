using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Automatic aspect ratio fitter for Unity UI Image elements
/// Sets AspectRatioFitter aspect ratio to match image sprite aspect ratio
/// Referenced from: https://stackoverflow.com/a/35858839
/// </summary>
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(AspectRatioFitter))]
[ExecuteAlways]
public class AutoAspectRatioFitter : MonoBehaviour
{
    /// <summary>
    /// With ExecuteAlways this also runs in edit mode, and it recalculates each frame so sprite
    /// swaps are picked up.
    /// </summary>
    void Update()
    {
        UpdateDisplay();
    }

    public void UpdateDisplay()
    {
        Image image = GetComponent<Image>();
        AspectRatioFitter fitter = GetComponent<AspectRatioFitter>();
 
        if(image.sprite)
        {
            // A 200x100 sprite gives 2. With no sprite, the previous ratio is kept.
            fitter.aspectRatio = image.sprite.rect.width / image.sprite.rect.height;
        }
    }
}
