// Stand-in for the Unity engine: Collision and ContactPoint, as sent with OnCollisionEnter/Stay/Exit.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; private set; }

        /// <summary>Points from the other collider towards the receiver.</summary>
        public Vector3 normal { get; private set; }
    }

    /// <summary>What the receiver hit: the other collider, its rigidbody, and their relative velocity (the other's minus the
    /// receiver's) at the moment of contact.</summary>
    public class Collision
    {
        readonly Collider m_Collider;
        readonly Rigidbody m_Rigidbody;
        readonly Vector3 m_RelativeVelocity;
        readonly ContactPoint[] m_Contacts;

        internal Collision(Collider other, Vector3 point, Vector3 normal, Vector3 relativeVelocity)
        {
            m_Collider = other;
            m_Rigidbody = other.attachedRigidbody;
            m_RelativeVelocity = relativeVelocity;
            m_Contacts = new[] { new ContactPoint(point, normal) };
        }

        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Rigidbody; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }

        /// <summary>The other rigidbody's object, or the collider's when it has none.</summary>
        public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : (m_Collider != null ? m_Collider.gameObject : null); } }
        public Transform transform { get { GameObject go = gameObject; return go != null ? go.transform : null; } }
    }
}
