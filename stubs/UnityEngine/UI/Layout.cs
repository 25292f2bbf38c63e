// Stand-in for UnityEngine.UI's auto layout: layout interfaces, LayoutGroup, HorizontalLayoutGroup, LayoutElement, fitters, LayoutRebuilder and LayoutUtility, sizing RectTransforms as Unity's layout passes do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    [RequireComponent(typeof(RectTransform)), ExecuteAlways]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        protected DrivenRectTransformTracker m_Tracker;
        readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        Vector2 m_TotalMinSize, m_TotalPreferredSize, m_TotalFlexibleSize;
        internal int childrenSignature;

        public RectOffset padding { get => m_Padding; set => SetProperty(ref m_Padding, value); }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => SetProperty(ref m_ChildAlignment, value); }
        protected RectTransform rectTransform => (RectTransform)transform;
        protected List<RectTransform> rectChildren => m_RectChildren;

        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            foreach (Transform t in transform)
                if (t is RectTransform rt && t.gameObject.activeInHierarchy && !t.GetComponents<ILayoutIgnorer>().Any(i => i.ignoreLayout && (!(i is Behaviour b) || b.isActiveAndEnabled)))
                    m_RectChildren.Add(rt);
            m_Tracker.Clear();
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        public virtual float minWidth => GetTotalMinSize(0);
        public virtual float preferredWidth => GetTotalPreferredSize(0);
        public virtual float flexibleWidth => GetTotalFlexibleSize(0);
        public virtual float minHeight => GetTotalMinSize(1);
        public virtual float preferredHeight => GetTotalPreferredSize(1);
        public virtual float flexibleHeight => GetTotalFlexibleSize(1);
        public virtual int layoutPriority => 0;

        protected float GetTotalMinSize(int axis) => m_TotalMinSize[axis];
        protected float GetTotalPreferredSize(int axis) => m_TotalPreferredSize[axis];
        protected float GetTotalFlexibleSize(int axis) => m_TotalFlexibleSize[axis];

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMinSize[axis] = totalMin;
            m_TotalPreferredSize[axis] = totalPreferred;
            m_TotalFlexibleSize[axis] = totalFlexible;
        }

        protected float GetAlignmentOnAxis(int axis) => axis == 0 ? (int)childAlignment % 3 * 0.5f : (int)childAlignment / 3 * 0.5f;

        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float surplus = rectTransform.rect.size[axis] - required;
            return (axis == 0 ? padding.left : padding.top) + surplus * GetAlignmentOnAxis(axis);
        }

        protected void SetChildAlongAxisWithScale(RectTransform rect, int axis, float pos, float scaleFactor) => Place(rect, axis, pos, null, scaleFactor);
        protected void SetChildAlongAxisWithScale(RectTransform rect, int axis, float pos, float size, float scaleFactor) => Place(rect, axis, pos, size, scaleFactor);

        // Anchors the child to the top-left corner on this axis and puts its edge pos from there (x grows right, y grows down).
        void Place(RectTransform rect, int axis, float pos, float? size, float scale)
        {
            if (rect == null) return;
            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | (size.HasValue ? DrivenTransformProperties.SizeDelta : 0));
            var amin = rect.anchorMin; var amax = rect.anchorMax;
            // Only this axis's anchors move; Unity sets both anchorMin and anchorMax to the
            // top-left corner on every call.
            amin[axis] = amax[axis] = axis == 0 ? 0 : 1;
            rect.anchorMin = amin; rect.anchorMax = amax;
            var sd = rect.sizeDelta;
            if (size.HasValue) { sd[axis] = size.Value; rect.sizeDelta = sd; }
            var ap = rect.anchoredPosition;
            ap[axis] = axis == 0 ? pos + sd[axis] * rect.pivot[axis] * scale : -pos - sd[axis] * (1f - rect.pivot[axis]) * scale;
            rect.anchoredPosition = ap;
        }

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue)) return;
            currentValue = newValue;
            SetDirty();
        }

        /// <summary>
        /// Nothing here marks the group when its own rect is resized; Unity's root layout group
        /// marks itself from OnRectTransformDimensionsChange.
        /// </summary>
        protected void SetDirty() { if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(rectTransform); }
        protected override void OnEnable() { LayoutRebuilder.groups.Add(this); SetDirty(); }
        protected override void OnDisable() { LayoutRebuilder.groups.Remove(this); m_Tracker.Clear(); LayoutRebuilder.MarkLayoutForRebuild(rectTransform); }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true, m_ChildForceExpandHeight = true, m_ChildControlWidth = true, m_ChildControlHeight = true, m_ChildScaleWidth, m_ChildScaleHeight, m_ReverseArrangement;

        public float spacing { get => m_Spacing; set => SetProperty(ref m_Spacing, value); }
        public bool reverseArrangement { get => m_ReverseArrangement; set => SetProperty(ref m_ReverseArrangement, value); }

        void GetChildSizes(RectTransform child, int axis, bool controlSize, bool forceExpand, out float min, out float preferred, out float flexible)
        {
            if (controlSize)
            {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
            }
            else { min = preferred = child.sizeDelta[axis]; flexible = 0; }
            if (forceExpand) flexible = Mathf.Max(flexible, 1);
        }

        float Scale(RectTransform child, int axis) => (axis == 0 ? m_ChildScaleWidth : m_ChildScaleHeight) ? child.localScale[axis] : 1f;
        List<RectTransform> Ordered => m_ReverseArrangement ? Enumerable.Reverse(rectChildren).ToList() : rectChildren;

        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float pad = axis == 0 ? padding.horizontal : padding.vertical;
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight, expand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            float totalMin = pad, totalPreferred = pad, totalFlexible = 0;
            bool across = isVertical ^ (axis == 1);
            foreach (var child in rectChildren)
            {
                GetChildSizes(child, axis, control, expand, out var min, out var preferred, out var flexible);
                float s = Scale(child, axis);
                if (across)
                {
                    totalMin = Mathf.Max(min * s + pad, totalMin);
                    totalPreferred = Mathf.Max(preferred * s + pad, totalPreferred);
                    totalFlexible = Mathf.Max(flexible * s, totalFlexible);
                }
                else
                {
                    totalMin += min * s + spacing;
                    totalPreferred += preferred * s + spacing;
                    totalFlexible += flexible * s;
                }
            }
            if (!across && rectChildren.Count > 0) { totalMin -= spacing; totalPreferred -= spacing; }
            SetLayoutInputForAxis(totalMin, Mathf.Max(totalMin, totalPreferred), totalFlexible, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = rectTransform.rect.size[axis];
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight, expand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            float align = GetAlignmentOnAxis(axis);
            if (isVertical ^ (axis == 1))
            {
                float inner = size - (axis == 0 ? padding.horizontal : padding.vertical);
                foreach (var child in Ordered)
                {
                    GetChildSizes(child, axis, control, expand, out var min, out var preferred, out var flexible);
                    float s = Scale(child, axis);
                    float space = Mathf.Clamp(inner, min, flexible > 0 ? size : preferred);
                    float start = GetStartOffset(axis, space * s);
                    if (control) SetChildAlongAxisWithScale(child, axis, start, space, s);
                    else SetChildAlongAxisWithScale(child, axis, start + (space - child.sizeDelta[axis]) * align, s);
                }
                return;
            }
            float pos = axis == 0 ? padding.left : padding.top, flexMul = 0, lerp = 0;
            float totalMin = GetTotalMinSize(axis), totalPreferred = GetTotalPreferredSize(axis), totalFlexible = GetTotalFlexibleSize(axis);
            float surplus = size - totalPreferred;
            if (surplus > 0)
            {
                if (totalFlexible == 0) pos = GetStartOffset(axis, totalPreferred - (axis == 0 ? padding.horizontal : padding.vertical));
                else flexMul = surplus / totalFlexible;
            }
            if (totalMin != totalPreferred) lerp = Mathf.Clamp01((size - totalMin) / (totalPreferred - totalMin));
            foreach (var child in Ordered)
            {
                GetChildSizes(child, axis, control, expand, out var min, out var preferred, out var flexible);
                float s = Scale(child, axis);
                float childSize = Mathf.Lerp(min, preferred, lerp) + flexible * flexMul;
                if (control) SetChildAlongAxisWithScale(child, axis, pos, childSize, s);
                else SetChildAlongAxisWithScale(child, axis, pos + (childSize - child.sizeDelta[axis]) * align, s);
                pos += childSize * s + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, false); }
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, false);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, false);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, false);
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;
        [SerializeField] int m_LayoutPriority = 1;

        public bool ignoreLayout { get => m_IgnoreLayout; set => Set(ref m_IgnoreLayout, value); }
        public float minWidth { get => m_MinWidth; set => Set(ref m_MinWidth, value); }
        public float minHeight { get => m_MinHeight; set => Set(ref m_MinHeight, value); }
        public float preferredWidth { get => m_PreferredWidth; set => Set(ref m_PreferredWidth, value); }
        public float preferredHeight { get => m_PreferredHeight; set => Set(ref m_PreferredHeight, value); }
        public float flexibleWidth { get => m_FlexibleWidth; set => Set(ref m_FlexibleWidth, value); }
        public float flexibleHeight { get => m_FlexibleHeight; set => Set(ref m_FlexibleHeight, value); }
        public int layoutPriority { get => m_LayoutPriority; set => Set(ref m_LayoutPriority, value); }
        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }

        void Set<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild((RectTransform)transform);
        }
        protected override void OnEnable() => LayoutRebuilder.MarkLayoutForRebuild((RectTransform)transform);
        protected override void OnDisable() => LayoutRebuilder.MarkLayoutForRebuild((RectTransform)transform);
    }

    [RequireComponent(typeof(RectTransform)), ExecuteAlways]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [SerializeField] protected FitMode m_HorizontalFit, m_VerticalFit;

        public FitMode horizontalFit { get => m_HorizontalFit; set { m_HorizontalFit = value; SetDirty(); } }
        public FitMode verticalFit { get => m_VerticalFit; set { m_VerticalFit = value; SetDirty(); } }

        public virtual void SetLayoutHorizontal() => Fit(0, m_HorizontalFit);
        public virtual void SetLayoutVertical() => Fit(1, m_VerticalFit);

        void Fit(int axis, FitMode fit)
        {
            if (fit == FitMode.Unconstrained) return;
            var rt = (RectTransform)transform;
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, fit == FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis));
        }

        protected void SetDirty() { if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild((RectTransform)transform); }
        protected override void OnEnable() => SetDirty();
        protected override void OnDisable() => LayoutRebuilder.MarkLayoutForRebuild((RectTransform)transform);
    }

    [RequireComponent(typeof(RectTransform)), ExecuteAlways]
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        [SerializeField] AspectMode m_AspectMode;
        [SerializeField] float m_AspectRatio = 1;

        public float aspectRatio { get => m_AspectRatio; set { m_AspectRatio = value; UpdateRect(); } }
        protected override void OnEnable() => UpdateRect();

        // The fitter sizes its rect itself whenever its settings change (not in the layout passes).
        void UpdateRect()
        {
            if (!IsActive()) return;
            var rt = (RectTransform)transform;
            var size = rt.rect.size;
            // With no RectTransform parent this falls back to the rect's own size; Unity uses a
            // zero parent size there.
            var parent = rt.parent is RectTransform p ? p.rect.size : size;
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight: rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.x / m_AspectRatio); break;
                case AspectMode.HeightControlsWidth: rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.y * m_AspectRatio); break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    bool byWidth = (parent.y * m_AspectRatio < parent.x) ^ (m_AspectMode == AspectMode.FitInParent);
                    // The anchors go to the centre and anchoredPosition is left unchanged; Unity
                    // stretches the anchors over the parent and zeroes anchoredPosition, so its
                    // rect is always centred.
                    rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
                    rt.sizeDelta = byWidth ? new Vector2(parent.x, parent.x / m_AspectRatio) : new Vector2(parent.y * m_AspectRatio, parent.y);
                    break;
            }
        }
    }

    public static class LayoutRebuilder
    {
        internal static readonly HashSet<LayoutGroup> groups = new HashSet<LayoutGroup>();
        static readonly HashSet<RectTransform> pending = new HashSet<RectTransform>();

        static bool Has<T>(Transform t) => t != null && t.GetComponents<T>().Any(c => !(c is Behaviour b) || b.isActiveAndEnabled);

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null || rect.gameObject == null) return;
            var root = rect;
            while (root.parent is RectTransform p && Has<ILayoutGroup>(p)) root = p;
            if (root == rect && !Has<ILayoutController>(rect)) return;
            CanvasUpdateRegistry.Touch();
            pending.Add(root);
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            Calc(layoutRoot, e => e.CalculateLayoutInputHorizontal());
            Control(layoutRoot, c => c.SetLayoutHorizontal());
            Calc(layoutRoot, e => e.CalculateLayoutInputVertical());
            Control(layoutRoot, c => c.SetLayoutVertical());
        }

        // Children's sizes are known before their parents' (bottom-up).
        static void Calc(Transform t, Action<ILayoutElement> step)
        {
            if (t == null || !t.gameObject.activeInHierarchy) return;
            // Every active child is visited, RectTransform or not; Unity descends only below a
            // rect that has an enabled layout element or a layout group, and skips children that
            // are not RectTransforms.
            foreach (Transform child in t) Calc(child, step);
            foreach (var e in t.GetComponents<ILayoutElement>()) if (!(e is Behaviour b) || b.isActiveAndEnabled) step(e);
        }

        // Parents size their children (top-down); a self controller sizes its own rect before a group places children.
        static void Control(Transform t, Action<ILayoutController> step)
        {
            if (t == null || !t.gameObject.activeInHierarchy) return;
            var controllers = t.GetComponents<ILayoutController>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).OrderBy(c => c is ILayoutSelfController ? 0 : 1).ToList();
            foreach (var c in controllers) step(c);
            // Children are always visited; Unity goes on into the children only when this rect has
            // at least one enabled layout controller.
            foreach (Transform child in t) Control(child, step);
        }

        // Runs in the canvas update; a group whose children were added, removed or toggled gets a rebuild, as OnTransformChildrenChanged gives it in Unity.
        internal static void RebuildPending()
        {
            foreach (var g in groups.ToArray())
            {
                if (g == null) { groups.Remove(g); continue; }
                int sig = 17;
                foreach (Transform c in g.transform) sig = sig * 31 + c.GetInstanceID() * (c.gameObject.activeSelf ? 1 : -1);
                if (sig != g.childrenSignature) { g.childrenSignature = sig; MarkLayoutForRebuild((RectTransform)g.transform); }
            }
            // Up to four passes run, so roots marked during a rebuild are rebuilt in the same
            // update; Unity rejects a new layout registration while its layout loop runs and logs
            // an error.
            for (int pass = 0; pass < 4 && pending.Count > 0; pass++)
            {
                var roots = pending.ToArray();
                pending.Clear();
                foreach (var r in roots)
                {
                    if (r == null) continue;
                    ForceRebuildLayoutImmediate(r);
                    // Every Graphic under the root is marked for a new mesh; in Unity a Graphic
                    // marks itself only when OnRectTransformDimensionsChange reports a change in
                    // its rect.
                    foreach (var g in r.GetComponentsInChildren<Graphic>()) g.SetVerticesDirty();
                }
            }
        }
    }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) => Get(rect, e => axis == 0 ? e.minWidth : e.minHeight);
        public static float GetPreferredSize(RectTransform rect, int axis) => Mathf.Max(GetMinSize(rect, axis), Get(rect, e => axis == 0 ? e.preferredWidth : e.preferredHeight));
        public static float GetFlexibleSize(RectTransform rect, int axis) => Get(rect, e => axis == 0 ? e.flexibleWidth : e.flexibleHeight);

        // The value of the highest-priority layout element that sets it (negative means unset); ties take the largest.
        static float Get(RectTransform rect, Func<ILayoutElement, float> property)
        {
            float result = 0;
            int priority = int.MinValue;
            if (rect == null) return 0;
            foreach (var e in rect.GetComponents<ILayoutElement>())
            {
                if (e is Behaviour b && !b.isActiveAndEnabled) continue;
                float v = property(e);
                if (v < 0 || e.layoutPriority < priority) continue;
                if (e.layoutPriority > priority) { priority = e.layoutPriority; result = v; }
                else if (v > result) result = v;
            }
            return result;
        }
    }
}
