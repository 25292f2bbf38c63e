// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: colour and material state, and meshes rebuilt (by OnPopulateMesh and the mesh effects) at the end of a frame once marked dirty.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultGraphicMaterial;
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual Material material { get => m_Material != null ? m_Material : defaultGraphicMaterial ??= new Material { name = "Default UI Material" }; set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); } }
        public virtual Material materialForRendering => material;
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(rectTransform); }
        public virtual void SetVerticesDirty() { if (IsActive()) CanvasUpdateRegistry.dirtyGraphics.Add(this); }
        public virtual void SetMaterialDirty() { if (IsActive()) CanvasUpdateRegistry.dirtyGraphics.Add(this); }

        protected override void OnEnable() => SetAllDirty();
        protected override void OnDisable() => LayoutRebuilder.MarkLayoutForRebuild(rectTransform);

        // Builds the mesh now: OnPopulateMesh, then every enabled mesh effect on the object; the mesh and material go to the CanvasRenderer.
        internal void Rebuild()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (var m in GetComponents<IMeshModifier>())
                if (!(m is Behaviour b) || b.enabled) m.ModifyMesh(vh);
            var cr = canvasRenderer;
            cr.vertices.Clear();
            vh.GetUIVertexStream(cr.vertices);
            cr.material = materialForRendering;
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            AddQuad(vh, rectTransform.rect, color);
        }

        internal static void AddQuad(VertexHelper vh, Rect r, Color32 c)
        {
            int i = vh.currentVertCount;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector4(0, 0, 0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector4(0, 1, 0, 0));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector4(1, 1, 0, 0));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector4(1, 0, 0, 0));
            vh.AddTriangle(i, i + 1, i + 2);
            vh.AddTriangle(i + 2, i + 3, i);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    /// The canvas update the engine runs after LateUpdate: pending layouts first, then dirty meshes.
    internal static class CanvasUpdateRegistry
    {
        internal static readonly HashSet<Graphic> dirtyGraphics = new HashSet<Graphic>();
        static CanvasUpdateRegistry() => EngineLoop.OnLateUpdate += PerformUpdate;
        /// Referencing the class runs its static constructor, which hooks the update into the frame loop.
        internal static void Touch() { }

        internal static void PerformUpdate()
        {
            LayoutRebuilder.RebuildPending();
            for (int pass = 0; pass < 4 && dirtyGraphics.Count > 0; pass++)
            {
                var list = new List<Graphic>(dirtyGraphics);
                dirtyGraphics.Clear();
                foreach (var g in list) if (g != null && g.IsActive()) g.Rebuild();
            }
        }
    }
}
