/*
 * Extends the content size fitter so that an axis it has just sized is then capped at a maximum
 * width or height. Each SetLayout call lets the base fitter apply its fit first. When the limit is
 * positive and the fit mode is MinSize or PreferredSize, it sets the size again to the smaller of
 * the layout size and the limit.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.Pool;

namespace UnityEngine.UI
{
	[AddComponentMenu("Layout/Content Size Fitter With Max", 141), ExecuteAlways, RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitterWithMax : ContentSizeFitter
	{
		/// <summary>
		/// Looks up the RectTransform once and caches it in m_Rect for later calls.
		/// </summary>
		private RectTransform rectTransform
		{
			get
			{
				if (this.m_Rect == null)
				{
					this.m_Rect = base.GetComponent<RectTransform>();
				}
				return this.m_Rect;
			}
		}

		public float maxWidth
		{
			get
			{
				return this.m_MaxWidth;
			}
			set
			{
				this.m_MaxWidth = value;
			}
		}
		public float maxHeight
		{
			get
			{
				return this.m_MaxHeight;
			}
			set
			{
				this.m_MaxHeight = value;
			}
		}

		public override void SetLayoutHorizontal()
		{
			base.SetLayoutHorizontal();
			// A non-positive limit, such as the serialized default of -1, keeps the base fitter's
			// size unchanged.
			if (maxWidth <= 0)
				return;
			if (base.horizontalFit == FitMode.MinSize)
			{
				// The rectTransform getter runs before the argument, so m_Rect is already cached
				// here. Example: a preferred width of 300 with maxWidth 200 gives a width of 200.
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Min(LayoutUtility.GetMinSize(this.m_Rect, 0), maxWidth));
			}
			else if (base.horizontalFit == FitMode.PreferredSize)
			{
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Min(LayoutUtility.GetPreferredSize(this.m_Rect, 0), maxWidth));
			}
		}

		public override void SetLayoutVertical()
		{
			base.SetLayoutVertical();
			if (maxHeight <= 0)
				return;
			if (base.verticalFit == FitMode.MinSize)
			{
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Min(LayoutUtility.GetMinSize(this.m_Rect, 1), maxHeight));
			}
			else if (base.verticalFit == FitMode.PreferredSize)
			{
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Min(LayoutUtility.GetPreferredSize(this.m_Rect, 1), maxHeight));
			}
		}
		[System.NonSerialized] private RectTransform m_Rect;
		[SerializeField] float m_MaxWidth = -1;
		[SerializeField] float m_MaxHeight = -1;
	}
}
