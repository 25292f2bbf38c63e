/*
 * A layout group that scales each child to fit the parent's padded rect by Mode, rather than
 * resizing it. The calculate passes report the largest child min, preferred and flexible size plus
 * padding as the group's own size. SetLayoutVertical positions and scales children on both axes,
 * because Fit and Fill need both rect dimensions. Child scale is registered with m_Tracker as
 * driven.
 */
using UnityEngine;

namespace UnityEngine.UI {
	[ExecuteAlways]
	public class ScaleFitterLayout : LayoutGroup {
		public enum Mode {
			/// <summary>
			/// Don't perform any resizing.
			/// </summary>
			None,
			/// <summary>
			/// Scales the image up or down to fit and center the image within the Rect.
			/// </summary>
			Fit,
			/// <summary>
			/// Scales the image up or down to fill the Rect completely, while not altering the image's aspect ratio. The image may extend past the Rect area.
			/// </summary>
			Fill,
			/// <summary>
			/// Stretches the image to fill the entire Rect without preserving the aspect ratio.
			/// </summary>
			Stretch,
		}
		[SerializeField] private Mode m_Mode;
		/// <summary>
		/// SetStruct reports whether the value changed, so setting the same mode does not mark the
		/// layout dirty.
		/// </summary>
		public Mode mode { get { return this.m_Mode; } set { if (SetStruct<Mode>(ref m_Mode, value)) SetDirty(); } }

		public override void CalculateLayoutInputHorizontal() {
			// The base call refreshes rectChildren, which the vertical pass and
			// SetChildrenAlongAxis then reuse.
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0);
		}


		public override void CalculateLayoutInputVertical() {
			CalcAlongAxis(1);
		}

		public override void SetLayoutHorizontal() {

		}

		/// <summary>
		/// Both axes are handled here because horizontal and vertical sizes are both final only
		/// once the vertical pass runs.
		/// </summary>
		public override void SetLayoutVertical() {
			SetChildrenAlongAxis(0);
			SetChildrenAlongAxis(1);
		}

		protected void CalcAlongAxis(int axis) {
			float combinedPadding = (axis == 0 ? base.padding.horizontal : base.padding.vertical);
			float totalMin = combinedPadding;
			float totalPreferred = combinedPadding;
			float totalFlexible = 0;

			for (int i = 0; i < rectChildren.Count; i++) {
				RectTransform child = rectChildren[i];
				float min, preferred, flexible;
				GetChildSizes(child, axis, out min, out preferred, out flexible);
				float scaleFinal = GetChildScale(child, axis);

				// Children overlap instead of stacking, so the maximum is taken, not the sum.
				// Example: padding 10 and preferred sizes 100 and 80 give 110.
				totalMin = Mathf.Max(min + combinedPadding, totalMin);
				totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
				totalFlexible = Mathf.Max(flexible, totalFlexible);
			}

			totalPreferred = Mathf.Max(totalMin, totalPreferred);
			SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
		}

		protected void SetChildrenAlongAxis(int axis) {
			float size = rectTransform.rect.size[axis];

			float alignmentOnAxis = GetAlignmentOnAxis(axis);
			float combinedPadding = (axis == 0 ? padding.horizontal : padding.vertical);

			for (int i = 0; i < rectChildren.Count; i++) {
				RectTransform child = rectChildren[i];
				float min, preferred, flexible;
				GetChildSizes(child, axis, out min, out preferred, out flexible);
				float scaleFinal = GetChildScale(child, axis);

				// Marks the child's scale as driven by this group, which stops it from being
				// edited by hand while the group controls it.
				m_Tracker.Add(this, child, DrivenTransformProperties.Scale);
				Vector3 tempLocalScale = child.localScale;
				// Only the current axis is written; the other axis keeps its value, so the two
				// passes together set x and y.
				tempLocalScale.z = 1;
				tempLocalScale[axis] = scaleFinal;
				child.localScale = tempLocalScale;

				float requiredSpace = child.sizeDelta[axis];
				// The offset uses the unscaled size times the scale. Example: a sizeDelta of 100
				// at scale 0.5 is aligned as a 50-unit block.
				float startOffsetEach = GetStartOffset(axis, requiredSpace * scaleFinal);

				SetChildAlongAxisWithScale(child, axis, startOffsetEach, scaleFinal);
			}
		}

		float GetChildScale(RectTransform child, int axis) {

			// Example: a 200x100 padded area and a 100x100 child give scaleX 2 and scaleY 1. Fit
			// returns 1, Fill returns 2, and Stretch returns 2 on x and 1 on y.
			var size = (rectTransform.rect.size - new Vector2(padding.horizontal, padding.vertical));
			var childScale = Vector3.one;
			float scaleX = size.x / child.rect.width;
			float scaleY = size.y / child.rect.height;

			switch (m_Mode) {
				case Mode.Fit:
					return Mathf.Min(scaleX, scaleY);
				case Mode.Fill:
					return Mathf.Max(scaleX, scaleY);
				case Mode.Stretch:
					if (axis == 0)
						return scaleX;
					else
						return scaleY;
				default:
					// Mode.None keeps the child at unit scale.
					return 1;
			}
		}
		void GetChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible) {
			min =  LayoutUtility.GetMinSize(child, axis);
			preferred = LayoutUtility.GetPreferredSize(child, axis);
			flexible = LayoutUtility.GetFlexibleSize(child, axis);
		}
		/// <summary>
		/// Assigns the new value only when it differs by the default equality comparer, and returns
		/// whether it did.
		/// </summary>
		public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct {
			if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(currentValue, newValue))
				return false;
			currentValue = newValue;
			return true;
		}
	}
}
