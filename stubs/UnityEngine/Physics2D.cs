// Stands in for Unity's 2D physics: colliders and bodies keep their state; ray and line casts test the active colliders' boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float d = radius * 2f * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
                return new Bounds(transform.TransformPoint(offset), new Vector3(d, d, 0f));
            }
        }
    }

    /// <summary>
    /// These fields are only stored: no body falls or moves here, unlike Unity, which simulates
    /// gravity and collisions each physics step.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public float gravityScale = 1f;
        public bool isKinematic;
        public bool freezeRotation;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                Bounds b = c.bounds;
                float tMin = 0f, tMax = distance;
                // Each collider is hit as its axis-aligned bounds box, so circles and rotated
                // boxes are tested as that box, unlike Unity, which casts against the true shape.
                if (Slab(origin.x, dir.x, b.min.x, b.max.x, ref tMin, ref tMax) && Slab(origin.y, dir.y, b.min.y, b.max.y, ref tMin, ref tMax))
                    hits.Add(new RaycastHit2D { collider = c, point = origin + dir * tMin, distance = tMin });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask)
        {
            return RaycastAll(start, end - start, (end - start).magnitude, layerMask);
        }

        static bool Slab(float origin, float dir, float min, float max, ref float tMin, ref float tMax)
        {
            if (Math.Abs(dir) < 1E-08f)
                return origin >= min && origin <= max;
            float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
            tMin = Math.Max(tMin, Math.Min(t1, t2));
            tMax = Math.Min(tMax, Math.Max(t1, t2));
            return tMin <= tMax;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }
}
