// Stand-in for UnityEngine.Rendering.CompareFunction: stencil test names.
namespace UnityEngine.Rendering
{
    public enum CompareFunction { NotEqual = 6 }
}
