// Stand-in for the Unity engine: colliders, kept as world boxes or spheres built from the transform.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger = false;

        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        internal abstract Physics.Shape WorldShape();

        /// <summary>Diagonal inertia of a solid of this shape and the given mass, in local axes.</summary>
        internal abstract Vector3 Inertia(float mass);

        internal Vector3 AbsScale
        {
            get { Vector3 s = transform.lossyScale; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); }
        }

        /// <summary>World half extents of a local box of size `size` turned by the transform's rotation, as an axis-aligned box.</summary>
        internal Vector3 WorldHalfExtents(Vector3 size)
        {
            Vector3 s = AbsScale;
            Vector3 h = new Vector3(size.x * s.x, size.y * s.y, size.z * s.z) * 0.5f;
            Quaternion q = transform.rotation;
            return Abs(q * Vector3.right) * h.x + Abs(q * Vector3.up) * h.y + Abs(q * Vector3.forward) * h.z;
        }

        static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }

        internal static Vector3 BoxInertia(float m, Vector3 s)
        {
            return new Vector3(m * (s.y * s.y + s.z * s.z), m * (s.x * s.x + s.z * s.z), m * (s.x * s.x + s.y * s.y)) / 12f;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Physics.Shape WorldShape()
        {
            return Physics.Shape.Box(transform.TransformPoint(center), WorldHalfExtents(size));
        }

        internal override Vector3 Inertia(float mass)
        {
            Vector3 s = AbsScale;
            return BoxInertia(mass, new Vector3(size.x * s.x, size.y * s.y, size.z * s.z));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        float WorldRadius
        {
            get { Vector3 s = AbsScale; return Math.Abs(radius) * Math.Max(s.x, Math.Max(s.y, s.z)); }
        }

        internal override Physics.Shape WorldShape()
        {
            return Physics.Shape.Ball(transform.TransformPoint(center), WorldRadius);
        }

        internal override Vector3 Inertia(float mass)
        {
            float i = 0.4f * mass * WorldRadius * WorldRadius;
            return new Vector3(i, i, i);
        }
    }

    /// <summary>Taken as the box around it: 2·radius across, height long on its direction axis (0 x, 1 y, 2 z).</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        Vector3 BoxSize
        {
            get
            {
                float d = 2f * radius, h = Math.Max(height, d);
                return new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
            }
        }

        internal override Physics.Shape WorldShape()
        {
            return Physics.Shape.Box(transform.TransformPoint(center), WorldHalfExtents(BoxSize));
        }

        internal override Vector3 Inertia(float mass)
        {
            Vector3 s = AbsScale, b = BoxSize;
            return BoxInertia(mass, new Vector3(b.x * s.x, b.y * s.y, b.z * s.z));
        }
    }
}
