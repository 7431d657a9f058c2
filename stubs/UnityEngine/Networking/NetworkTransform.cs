// Stand-in for the Unity networking library: NetworkTransform (position, rotation and rigidbody velocity from the authority).
using System;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Sends the object's pose every sendInterval seconds from the side that moves it: the owning client
    /// when the identity has localPlayerAuthority (through the server, which passes it on), else the server.
    /// The other peers set it as it arrives.
    /// </summary>
    public class NetworkTransform : NetworkBehaviour
    {
        public float sendInterval = 0.1f;

        [NonSerialized] float m_NextSend;

        internal bool HasAuthority { get { return netIdentity.localPlayerAuthority ? isLocalPlayer : NetworkServer.active; } }

        internal void Tick()
        {
            if (!HasAuthority || Time.unscaledTime < m_NextSend) return;
            m_NextSend = Time.unscaledTime + sendInterval;
            Rigidbody rb = GetComponent<Rigidbody>();
            object[] s = { netIdentity.m_NetId, transform.position, transform.rotation,
                rb == null ? Vector3.zero : rb.velocity, rb == null ? Vector3.zero : rb.angularVelocity };
            if (NetworkServer.active) NetworkServer.SendToReady(NetMsg.Transform, null, s);
            else ClientScene.Send(NetMsg.ClientTransform, s);
        }

        internal void Apply(object[] s)
        {
            transform.position = (Vector3)s[1];
            transform.rotation = (Quaternion)s[2];
            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.velocity = (Vector3)s[3];
                rb.angularVelocity = (Vector3)s[4];
            }
        }
    }
}
