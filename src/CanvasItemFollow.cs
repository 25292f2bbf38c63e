/*
 * Each frame, places this UI element over the follow transform's screen position, converting
 * through the camera that renders each object.
 */
using UnityEngine;

public class CanvasItemFollow : MonoBehaviour
{
    public Transform follow;

    private void Update()
    {
        var rt = GetComponent<RectTransform>();
        var canvas = GetComponentInParent<Canvas>();
        var screenPoint = RectTransformUtility.WorldToScreenPoint(GetCamera(follow.gameObject), follow.transform.position);

        Vector3 worldPoint;

        RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, screenPoint, GetCamera(gameObject), out worldPoint);

        transform.position = worldPoint;
    }

    private Camera GetCamera(GameObject obj)
    {
        // With no parent canvas this falls back to GlobalRef's uiCamera; an overlay canvas gives
        // null, which RectTransformUtility treats as plain screen space.
        var canv = obj.GetComponentInParent<Canvas>();
        if (canv == null)
        {
            return GlobalRef.I.uiCamera;
        }

        return canv.renderMode == RenderMode.ScreenSpaceOverlay ? null : canv.worldCamera;

    }
}
