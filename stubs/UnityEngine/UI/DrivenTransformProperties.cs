// Stand-in for UnityEngine.DrivenTransformProperties: which RectTransform values a layout drives.
using System;

namespace UnityEngine
{
    [Flags]
    public enum DrivenTransformProperties { AnchoredPosition = 6, Rotation = 16, Scale = 224, Anchors = 3840, SizeDelta = 12288 }
}
