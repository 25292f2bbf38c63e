// Stand-in for Unity's physics component types: there is no physics here, so no collision or trigger message is ever sent.
namespace UnityEngine
{
    public class Rigidbody : Component { }
    public class Rigidbody2D : Component { }
    public class Collider : Component { public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(); }
    public class Collider2D : Behaviour { public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>(); }
    public class Collision { public Rigidbody rigidbody { get; internal set; } }
    public class Collision2D { public Rigidbody2D rigidbody { get; internal set; } }
}
