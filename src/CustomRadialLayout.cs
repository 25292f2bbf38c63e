/*
 * Lays out a LayoutGroup's children around an ellipse that fills the padded rect, spaces them
 * evenly between the start and end angles, and can rotate each one. The input passes report a size
 * of twice the largest child plus padding, and the set passes place the children. Child anchors
 * are pinned to the top-left corner and driven through m_Tracker, together with position and, when
 * a rotation type is chosen, rotation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
public class CustomRadialLayout : LayoutGroup
{
    /// <summary>
    /// None leaves child rotation alone, Fixed sets every child to m_OffsetRotation, and Variable
    /// adds each child's angle so the child turns with the ellipse.
    /// </summary>
    public enum RotationType
    {
        None,
        Fixed,
        Variable
    }


    /// <summary> Should Perform Layouts treating the Cirlce as Arc rather than a full circle ?</summary>
    [SerializeField] protected bool m_IsArc = true;

    /// <summary> Start Offset Angle</summary>
    [Range(-360f, 360f)] [SerializeField] protected float m_OffsetAngle = 0;
    /// <summary>
    /// Angle in degrees for the first child, before m_OffsetAngle is added; angles run
    /// counterclockwise from the right, with 90 at the top.
    /// </summary>
    [Range(-360f, 360f)] [SerializeField] protected float m_StartAngle;

    /// <summary> End Angle relative to the Start Angle. </summary>
    [Range(-360f, 360f)] [SerializeField] protected float m_EndAngle = 360;

    /// <summary> Rotation Type for each item </summary>
    [SerializeField] protected RotationType m_RotationType = RotationType.None;

    /// <summary> Offset Rotation of all items</summary>
    [Range(-360f, 360f)] [SerializeField] protected float m_OffsetRotation = -90f;

    /// <summary> Should Reverse Arrangement of object in layout?</summary>
    [SerializeField] protected bool m_ReverseArrangement = false;

    #region Hooks

    /// <summary>
    /// Setters go through LayoutGroup.SetProperty, which marks the layout dirty only when the value
    /// changes.
    /// </summary>
    public bool isArc
    {
        get => m_IsArc;
        set => SetProperty(ref m_IsArc, value);
    }

    public float offsetAngle
    {
        get => m_OffsetAngle;
        set => SetProperty(ref m_OffsetAngle, value);
    }

    public float startAngle
    {
        get => m_StartAngle;
        set => SetProperty(ref m_StartAngle, value);
    }

    public float endAngle
    {
        get => m_EndAngle;
        set => SetProperty(ref m_EndAngle, value);
    }

    public RotationType rotationType
    {
        get => m_RotationType;
        set => SetProperty(ref m_RotationType, value);
    }

    public float offsetRotation
    {
        get => m_OffsetRotation;
        set => SetProperty(ref m_OffsetRotation, value);
    }

    public bool reverseArrangement
    {
        get => m_ReverseArrangement;
        set => SetProperty(ref m_ReverseArrangement, value);
    }

    #endregion

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        CalcLayout(0);
    }

    public override void CalculateLayoutInputVertical()
    {
        base.CalculateLayoutInputHorizontal();
        CalcLayout(1);
    }

    public override void SetLayoutHorizontal()
    {
        SetLayout(0);
    }

    public override void SetLayoutVertical()
    {
        SetLayout(1);
    }

    /// <summary>
    /// Each child counts twice, once on each side of the ellipse, so a child minimum of 50 with
    /// padding 20 gives 120. Flexible sizes are summed, and each counts as at least 1.
    /// </summary>
    protected void CalcLayout(int axis)
    {
        float padding = axis == 0 ? this.padding.horizontal : this.padding.vertical;
        var min = padding;
        var preferred = padding;
        var flexibleSum = 0f;
        for (int index = 0, count = rectChildren.Count; index < count; ++index)
        {
            RectTransform child = rectChildren[index];
            GetChildSizes(child, axis, out float minimum, out float preferredSize, out float flexible);

            min = Math.Max(minimum * 2 + padding, min);
            preferred = Math.Max(preferredSize * 2 + padding, preferred);
            flexibleSum += flexible;
        }

        preferred = Math.Max(min, preferred);

        SetLayoutInputForAxis(min, preferred, flexibleSum, axis);
    }

    protected void SetLayout(int axis)
    {
        int count = rectChildren.Count;
        for (int index = 0; index < count; ++index)
        {
            RectTransform rect = rectChildren[index];
            m_Tracker.Add(this, rect,
                DrivenTransformProperties.Anchors |
                DrivenTransformProperties.AnchoredPosition |
                ((m_RotationType == RotationType.None) ? 0 : DrivenTransformProperties.Rotation));
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
        }

        // The horizontal pass only claims the anchors; positions need both width and height, so
        // they are set in the vertical pass.
        if (axis == 0)
        {
            return;
        }

        float width = rectTransform.rect.size.x;
        float height = rectTransform.rect.size.y;
        var alignmentOnAxis = GetAlignmentOnAxis(axis);

        var finalWidth = width - padding.horizontal;
        var finalHeight = height - padding.vertical;
        var squircleCenterX = finalWidth / 2 + padding.left;
        var squircleCenterY = finalHeight / 2 + padding.top;

        var totalFlexible = GetTotalFlexibleSize(0);

        // In an arc the last child sits exactly on the end angle. A full circle divides by count
        // so the last child does not overlap the first at 360, and the floor of 1 avoids dividing
        // by zero. Example: 4 children from 0 to 180 as an arc gives 0, 60, 120, 180; a full
        // circle from 0 to 360 gives 0, 90, 180, 270.
        var childCount = m_IsArc ? count - 1 : count;

        childCount = Mathf.Max(childCount, 1);

        for (int index = 0; index < count; ++index)
        {
            // Reversing changes which angle each child gets, not the order of rectChildren.
            int reverseIndex = m_ReverseArrangement ? count - 1 - index : index;
            RectTransform child = rectChildren[index];
            
            GetChildSizes(child, axis, out float min, out float preferred, out float flexible);


            //Formula to find point on squircle
            //SquircleCenter +/- SquircleRadius * cos(i * (360 / totalPoints) * Mathf.Deg2Rad)
            //SquircleCenter +/- SquircleRadius * sin(i * (360 / totalPoints) * Mathf.Deg2Rad) 

            float rot = Mathf.Lerp(m_StartAngle, m_EndAngle, (float) reverseIndex / (childCount)) + m_OffsetAngle;
            float rotRadian = Mathf.Deg2Rad * rot;

            Vector2 anchoredPositionOnCircle = Vector2.zero;

           

            anchoredPositionOnCircle.x += squircleCenterX + (finalWidth / 2 * Mathf.Cos(rotRadian));
            anchoredPositionOnCircle.y += squircleCenterY + (finalHeight / 2 * -Mathf.Sin(rotRadian));

            
            if (m_RotationType != RotationType.None)
            {
    
                Vector3 rotation = child.localEulerAngles;
                rotation.z = m_OffsetRotation;

                if (m_RotationType == RotationType.Variable)
                {
                    rotation.z += rot;
                }

                child.localEulerAngles = rotation;
            }


            // With top-left anchors downward is negative y, so this flip puts the center at
            // -squircleCenterY and makes a positive sine move the child up.
            anchoredPositionOnCircle.y = -anchoredPositionOnCircle.y;

            child.anchoredPosition = anchoredPositionOnCircle;
        }
    }

    /// <summary>
    /// The anchors are equal, so sizeDelta is the child's size on the axis, and preferred is the
    /// same value as min.
    /// </summary>
    private void GetChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
{
        min = child.sizeDelta[axis];
        preferred = min;

        flexible = Mathf.Max(LayoutUtility.GetFlexibleSize(child, axis), 1f);
       
    } 
}
