/*
 * Pans a Cinemachine camera by mapping the mouse's screen fraction onto the rectangle from minPos
 * to maxPos, and zooms it with the scroll wheel.
 */
using UnityEngine;
using Cinemachine;

public class DebugCamera : SingletonSceneMB<DebugCamera>
{
    public CinemachineVirtualCamera virtualCamera;

    public Vector2 minPos;
    public Vector2 maxPos;

    public float scrollSpeed = 1f;

    void Update()
    {
        var pos = ((Vector2)Input.mousePosition) / new Vector2(Screen.width, Screen.height);
        var newPos = new Vector3();
            newPos.x = Mathf.Lerp(minPos.x, maxPos.x, pos.x);
            newPos.y = Mathf.Lerp(minPos.y, maxPos.y, pos.y);
            newPos.z = virtualCamera.transform.position.z;
        virtualCamera.transform.position = newPos;

        // Zoom is exponential: with scrollSpeed 1, one scroll step up halves the orthographic size
        // and one step down doubles it.
        virtualCamera.m_Lens.OrthographicSize *= Mathf.Pow(2, scrollSpeed * -Input.mouseScrollDelta.y);
    }
}
