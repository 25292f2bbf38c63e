// Stand-in for UnityEngine.CanvasRenderer: keeps the last mesh and material built for a UI element (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        [System.NonSerialized] public readonly List<UIVertex> vertices = new List<UIVertex>();
        public Material material { get; internal set; }
    }
}
