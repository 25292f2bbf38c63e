/*
 * Converts the mouse's screen position to a 2D world point through the main camera, at the near
 * clip plane's depth.
 */
using UnityEngine;

namespace Util
{
    public  class MouseUtil
    {
        public static  Vector2 Get2DMousePosition()
        {

            Vector3 mouseScreenPos = Input.mousePosition; // 屏幕空间 → 世界空间
            mouseScreenPos.z = Camera.main.nearClipPlane;
            Vector2 mouseWorldPos = Camera.main.ScreenToWorldPoint(mouseScreenPos);
            return mouseWorldPos;
        }
    }
}
