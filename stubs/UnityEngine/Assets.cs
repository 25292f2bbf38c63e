// Stand-in for Unity's art and sound assets: blank placeholders (nothing is drawn or played).
namespace UnityEngine
{
    /// <summary>
    /// Copies only the colour here; Unity's copy constructor also takes the source's shader and
    /// every other property.
    /// </summary>
    public class Texture : Object { public virtual int width { get; set; } = 1; public virtual int height { get; set; } = 1; }
    public class Texture2D : Texture
    {
        public Texture2D() { }
    }
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; } = new Texture2D();
        public Rect rect => new Rect(0, 0, texture.width, texture.height);
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(texture.width / pixelsPerUnit, texture.height / pixelsPerUnit, 0));
        public Vector2 pivot => new Vector2(texture.width / 2f, texture.height / 2f);
        public float pixelsPerUnit => 100f;
    }
    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { color = source.color; }
        public Color color { get; set; } = Color.white;
        readonly System.Collections.Generic.Dictionary<string, object> props = new System.Collections.Generic.Dictionary<string, object>();
        public void SetInt(string n, int v) => props[n] = (float)v;
    }
    public sealed class Shader : Object { }
    public sealed class AudioClip : Object { }
    public sealed class Font : Object { }
}
