using UnityEngine;
using UnityEngine.UI;

public class CutoutMaskUI : Image
{
    private Material _baseMaterial;
    private Material _material;

    /// <summary>
    /// Forcing the stencil compare to NotEqual makes this image draw only outside the parent mask's
    /// shape, so the mask cuts holes.
    /// </summary>
    public override Material materialForRendering
    {
        get
        {
            // The copy is kept until the base material changes; only then is it replaced.
            if (_material != null && _baseMaterial == base.materialForRendering) return _material;
            Destroy(_material);
            _baseMaterial = base.materialForRendering;
            // this is a copy of the material
            Material material = _material = new Material(_baseMaterial);
            // in this case, we need to invert the mask
            material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            return material;
        }
    }
}
