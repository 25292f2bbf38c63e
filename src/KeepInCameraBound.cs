/*
 * Scene singleton that turns the UI camera's viewport into a world-space rectangle.
 * `GetCameraWorldBound` uses the whole viewport. `GetCameraWorldBoundModified` narrows it further
 * by the normalized `rect` before converting. `ExecuteAlways` lets the gizmo preview update in the
 * editor.
 */
using UnityEngine;

[ExecuteAlways]
public class KeepInCameraBound : SingletonSceneMB<KeepInCameraBound>
{
    /// <summary>
    /// Normalized sub-area of the camera viewport. The default (0,0,1,1) keeps all of it, while
    /// (0.1,0,0.8,1) trims 10% from the left and right.
    /// </summary>
    public Rect rect = new Rect(0, 0, 1, 1);

    void OnDrawGizmosSelected()
    {
        var prevColor = Gizmos.color;
        Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
        var modifiedRect = GetCameraWorldBoundModified();
        Gizmos.DrawWireCube(modifiedRect.center, modifiedRect.size);

        Gizmos.color = prevColor;
    }

    public Rect GetCameraWorldBoundModified()
    {
        Camera camera = SingletonSO<GlobalRef>.I.uiCamera;
        Rect worldRect = new Rect(0, 0, Screen.width, Screen.height);
        var cameraRect = camera.rect;
        // `camera.rect` is normalized, so it is mapped onto the screen-pixel rectangle to get the
        // viewport in pixels.
        var cameraRectMod = worldRect.GetRectFromNormalized(cameraRect);
        var rectToUse = cameraRectMod.GetRectFromNormalized(rect);

        // Using the negated camera z as depth puts the corners on world z = 0 when the camera
        // looks along +z.
        Vector3 minWorld = camera.ScreenToWorldPoint(new Vector3(rectToUse.xMin, rectToUse.yMin, -camera.transform.position.z));
        Vector3 maxWorld = camera.ScreenToWorldPoint(new Vector3(rectToUse.xMax, rectToUse.yMax, -camera.transform.position.z));

        Rect boundsRect = new Rect();
        // `min` is set before `max` on an empty `Rect`, which gives the exact corners.
        boundsRect.min = minWorld;
        boundsRect.max = maxWorld;
        return boundsRect;
    }

    public Rect GetCameraWorldBound()
    {
        Camera camera = SingletonSO<GlobalRef>.I.uiCamera;
        Rect worldRect = new Rect(0, 0, Screen.width, Screen.height);
        var cameraRect = camera.rect;
        var rectToUse = worldRect.GetRectFromNormalized(cameraRect);

        Vector3 minWorld = camera.ScreenToWorldPoint(new Vector3(rectToUse.xMin, rectToUse.yMin, -camera.transform.position.z));
        Vector3 maxWorld = camera.ScreenToWorldPoint(new Vector3(rectToUse.xMax, rectToUse.yMax, -camera.transform.position.z));

        Rect boundsRect = new Rect();
        boundsRect.min = minWorld;
        boundsRect.max = maxWorld;
        return boundsRect;
    }
}
