// Stand-in for UnityEngine.Renderer: visibility, material and bounds of a drawn object (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [SerializeField] Material m_Material;
        public Material material { get => m_Material ??= new Material(); set => m_Material = value; }
        public Material sharedMaterial { get => material; set => material = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
}
