using UnityEngine;

public static class RectExtension
{
    /// <summary>
    /// False for an inverted rect such as MathUtil.InvalidRect, the seed of an empty union.
    /// </summary>
    public static bool IsValid(this Rect rect)
    {
        return rect.xMin <= rect.xMax && rect.yMin <= rect.yMax;
    }
}
