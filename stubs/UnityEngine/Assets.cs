// Stand-in for Unity's art and sound assets: blank placeholders (nothing is drawn or played).
namespace UnityEngine
{
    public class Texture : Object { public virtual int width { get; set; } = 1; public virtual int height { get; set; } = 1; }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; } = new Texture2D();
        public Rect rect => new Rect(0, 0, texture.width, texture.height);
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(texture.width / pixelsPerUnit, texture.height / pixelsPerUnit, 0));
        public Vector2 pivot => new Vector2(texture.width / 2f, texture.height / 2f);
        public float pixelsPerUnit => 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }
    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { color = source.color; }
        public Color color { get; set; } = Color.white;
        readonly System.Collections.Generic.Dictionary<string, object> props = new System.Collections.Generic.Dictionary<string, object>();
        public void SetFloat(string n, float v) => props[n] = v;
        public float GetFloat(string n) => props.TryGetValue(n, out var v) ? (float)v : 0f;
        public void SetInt(string n, int v) => props[n] = (float)v;
    }
    public sealed class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; public static int PropertyToID(string name) => name.GetHashCode(); }
    public sealed class AudioClip : Object { public float length => 1f; }
    public sealed class Font : Object { }
}
