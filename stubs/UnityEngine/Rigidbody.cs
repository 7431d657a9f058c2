// Stand-in for the Unity engine: Rigidbody (forces, velocities and integration in the fixed step).
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        const float MaxAngularVelocity = 7f;     // rad/s, Unity's default limit
        /// <summary>
        /// Unity's sleepThreshold is a mass-normalized kinetic energy rather than a speed.
        /// </summary>
        const float SleepSpeed = 0.1f;           // below this (and the same in rad/s) a body counts as still
        const float SleepDelay = 0.1f;           // seconds still before it sleeps

        public float mass = 1f;
        public float drag = 0f;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic = false;
        /// <summary>
        /// Stays at the local origin unless set, whereas Unity computes the centre of mass from the
        /// attached colliders until it is assigned.
        /// </summary>
        public Vector3 centerOfMass = Vector3.zero;

        // Runtime state: not carried by Instantiate.
        [NonSerialized] Vector3 m_Velocity, m_AngularVelocity;
        [NonSerialized] Vector3 m_Force, m_Impulse, m_Torque, m_AngularImpulse;
        [NonSerialized] float m_StillTime;
        [NonSerialized] internal Vector3 push;                   // separation gathered during a step, applied to the transform at its end

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; if (value.sqrMagnitude > SleepSpeed * SleepSpeed) { m_StillTime = 0f; } }
        }

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; if (value.sqrMagnitude > SleepSpeed * SleepSpeed) { m_StillTime = 0f; } }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public Vector3 worldCenterOfMass
        {
            get { return transform.TransformPoint(centerOfMass); }
        }

        public bool IsSleeping()
        {
            return m_StillTime >= SleepDelay;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Force += force; break;
                case ForceMode.Acceleration: m_Force += force * Mass; break;
                case ForceMode.Impulse: m_Impulse += force; break;
                default: m_Impulse += force * Mass; break;
            }
            if (force != Vector3.zero)
            {
                m_StillTime = 0f;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.rotation * force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Torque += torque; break;
                case ForceMode.Impulse: m_AngularImpulse += torque; break;
                default:
                    // Acceleration and VelocityChange ignore the inertia: scale back up by it.
                    Vector3 local = Quaternion.Inverse(transform.rotation) * torque;
                    Vector3 i = Inertia();
                    Vector3 scaled = transform.rotation * new Vector3(local.x * i.x, local.y * i.y, local.z * i.z);
                    if (mode == ForceMode.Acceleration) { m_Torque += scaled; } else { m_AngularImpulse += scaled; }
                    break;
            }
            if (torque != Vector3.zero)
            {
                m_StillTime = 0f;
            }
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        /// <summary>Pushes the body away from explosionPosition (lowered by upwardsModifier), full at the centre and
        /// fading to nothing at explosionRadius (a radius of 0 reaches any distance).</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 centre = worldCenterOfMass;
            Vector3 from = explosionPosition - new Vector3(0f, upwardsModifier, 0f);
            float distance = (centre - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 dir = centre - from;
            dir = dir.sqrMagnitude > 1e-8f ? dir.normalized : Vector3.up;
            AddForce(dir * (explosionForce * scale), mode);
        }

        float Mass
        {
            get { return mass > 0f ? mass : 1f; }
        }

        /// <summary>Diagonal inertia in local axes, from the first solid collider on this object (unit cube otherwise).</summary>
        Vector3 Inertia()
        {
            float m = Mass;
            // Unity derives the inertia tensor from all attached non-trigger colliders, while here
            // the first one found decides it alone.
            foreach (Collider c in GetComponents<Collider>())
            {
                if (!c.isTrigger)
                {
                    Vector3 i = c.Inertia(m);
                    return new Vector3(Math.Max(i.x, 1e-4f), Math.Max(i.y, 1e-4f), Math.Max(i.z, 1e-4f));
                }
            }
            return new Vector3(m / 6f, m / 6f, m / 6f);
        }

        /// <summary>Gravity, the forces gathered since the last step, drag, then velocity into position and rotation.</summary>
        internal void Integrate(float dt)
        {
            Vector3 force = m_Force, impulse = m_Impulse, torque = m_Torque, angularImpulse = m_AngularImpulse;
            m_Force = m_Impulse = m_Torque = m_AngularImpulse = Vector3.zero;
            push = Vector3.zero;
            if (isKinematic)
            {
                return;
            }
            float m = Mass;
            Vector3 v = m_Velocity;
            if (useGravity)
            {
                v += Physics.gravity * dt;
            }
            v += force * (dt / m) + impulse / m;
            v *= Math.Max(0f, 1f - drag * dt);

            Quaternion q = transform.rotation;
            Vector3 w = m_AngularVelocity;
            if (torque != Vector3.zero || angularImpulse != Vector3.zero)
            {
                Vector3 local = Quaternion.Inverse(q) * (torque * dt + angularImpulse);
                Vector3 i = Inertia();
                w += q * new Vector3(local.x / i.x, local.y / i.y, local.z / i.z);
            }
            w *= Math.Max(0f, 1f - angularDrag * dt);
            if (w.magnitude > MaxAngularVelocity)
            {
                w = w.normalized * MaxAngularVelocity;
            }

            m_Velocity = v;
            m_AngularVelocity = w;
            if (v != Vector3.zero)
            {
                transform.position += v * dt;
            }
            float angle = w.magnitude * dt;
            if (angle > 0f)
            {
                Quaternion r = Quaternion.AngleAxis(angle * (180f / (float)Math.PI), w / w.magnitude) * q;
                float len = (float)Math.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
                transform.rotation = new Quaternion(r.x / len, r.y / len, r.z / len, r.w / len);
            }
        }

        internal void UpdateSleep(float dt)
        {
            bool still = m_Velocity.sqrMagnitude < SleepSpeed * SleepSpeed && m_AngularVelocity.sqrMagnitude < SleepSpeed * SleepSpeed;
            m_StillTime = still ? m_StillTime + dt : 0f;
        }
    }
}
