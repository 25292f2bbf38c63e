// Stand-in for UnityEngine.UI.Image: sprite, fill settings and its own preferred size; its mesh is the rect (cropped by a linear fill).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum Origin360 { Bottom, Right, Top, Left }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1;
        [SerializeField] bool m_FillClockwise = true;
        [SerializeField] int m_FillOrigin;

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        public Type type { get => m_Type; set { m_Type = value; SetVerticesDirty(); } }
        public FillMethod fillMethod { get => m_FillMethod; set { m_FillMethod = value; SetVerticesDirty(); } }
        public float fillAmount { get => m_FillAmount; set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public bool fillClockwise { get => m_FillClockwise; set { m_FillClockwise = value; SetVerticesDirty(); } }
        public int fillOrigin { get => m_FillOrigin; set { m_FillOrigin = value; SetVerticesDirty(); } }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = rectTransform.rect;
            if (m_Type == Type.Filled)
            {
                if (m_FillAmount <= 0) return;
                if (m_FillMethod == FillMethod.Horizontal)
                {
                    if (m_FillOrigin == 0) r.width *= m_FillAmount; else r.xMin = r.xMax - r.width * m_FillAmount;
                }
                else if (m_FillMethod == FillMethod.Vertical)
                {
                    if (m_FillOrigin == 0) r.height *= m_FillAmount; else r.yMin = r.yMax - r.height * m_FillAmount;
                }
            }
            // Radial fills, Sliced and Tiled all give this one plain quad; Unity cuts radial
            // wedges and uses the sprite's borders and tiling.
            AddQuad(vh, r, color);
        }

        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }
        public float minWidth => 0;
        /// <summary>
        /// The sprite's pixel size is used as is; Unity divides it by the image's pixels-per-unit
        /// ratio, which gives the same number only when that ratio is 1.
        /// </summary>
        public float preferredWidth => m_Sprite == null ? 0 : m_Sprite.rect.width;
        public float flexibleWidth => -1;
        public float minHeight => 0;
        public float preferredHeight => m_Sprite == null ? 0 : m_Sprite.rect.height;
        public float flexibleHeight => -1;
        public int layoutPriority => 0;
    }
}
