// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): UISquircle, a tinted rounded-square graphic.
namespace UnityEngine.UI.Extensions
{
    public class UISquircle : MaskableGraphic { }
}
