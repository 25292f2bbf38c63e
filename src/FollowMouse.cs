/*
 * Each frame, moves this UI element to the mouse position converted into its parent's local space,
 * passing a null camera for overlay canvases as RectTransformUtility expects.
 */
using UnityEngine;

public class FollowMouse : MonoBehaviour
{
    void Update()
    {
        var rectTransform = GetComponent<RectTransform>();
        var parent = transform.parent.GetComponent<RectTransform>();
        var canvas = GetComponentInParent<Canvas>();

        if (rectTransform != null)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, Input.mousePosition, canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera, out Vector2 localPoint);

            rectTransform.localPosition = localPoint;
        }
    }
}
