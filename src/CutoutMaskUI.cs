using UnityEngine;
using UnityEngine.UI;

public class CutoutMaskUI : Image
{
    /// <summary>
    /// Forcing the stencil compare to NotEqual makes this image draw only outside the parent mask's
    /// shape, so the mask cuts holes.
    /// </summary>
    public override Material materialForRendering
    {
        get
        {
            // this is a copy of the material
            Material material = new Material(base.materialForRendering);
            // in this case, we need to invert the mask
            material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            return material;
        }
    }
}
