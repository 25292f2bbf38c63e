// Stand-in for Unity's physics component types: no simulation; only a 2D trigger-enter, sent when box bounds begin to overlap a trigger.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component { }
    public class Rigidbody2D : Component { }
    public class Collider : Component { public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(); }
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        public abstract Bounds bounds { get; }

        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// Sends OnTriggerEnter2D(other) to both objects of each pair that began to overlap since the last step, one of them a trigger.
        internal static void SendTriggerEnters()
        {
            var all = Object.FindObjectsOfType<Collider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    var (a, b) = (all[i], all[j]);
                    Bounds p = a.bounds, q = b.bounds;
                    // Any overlapping pair with a trigger counts here, even when neither object
                    // has a Rigidbody2D, and rotation is ignored; Unity sends trigger messages
                    // only when at least one of the two has a Rigidbody2D.
                    if (!(a.isTrigger || b.isTrigger) || p.min.x > q.max.x || q.min.x > p.max.x || p.min.y > q.max.y || q.min.y > p.max.y) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
                    a.gameObject.SendMessage("OnTriggerEnter2D", b);
                    b.gameObject.SendMessage("OnTriggerEnter2D", a);
                }
            touching = now;
        }
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
    }
    public class Collision { public Rigidbody rigidbody { get; internal set; } public Collider collider { get; internal set; } public Transform transform => rigidbody ? rigidbody.transform : collider.transform; }
    public class Collision2D { public Rigidbody2D rigidbody { get; internal set; } public Collider2D collider { get; internal set; } public Transform transform => rigidbody ? rigidbody.transform : collider.transform; }
}
