// Stand-in for the TNet networking library: TNSyncRigidbody, the owner's rigidbody state sent to the other clients.
using UnityEngine;

namespace TNet
{
    /// <summary>
    /// On the owner's client, sends the rigidbody's position, rotation, velocity and angular velocity
    /// to the others updatesPerSecond times a second while it moves, and at once on Sync(). The last
    /// state is saved on the server, so a player who joins later gets it too. Other clients apply it.
    /// </summary>
    public class TNSyncRigidbody : TNBehaviour
    {
        private const byte RFC_SYNC = 1;

        public int updatesPerSecond = 10;

        private Rigidbody _rb;
        private float _nextSend;
        private bool _wasSleeping;
        private Vector3 _lastPos;
        private Quaternion _lastRot;

        private Rigidbody body
        {
            get
            {
                if (_rb == null)
                {
                    _rb = GetComponent<Rigidbody>();
                    if (_rb == null) _rb = GetComponentInChildren<Rigidbody>();
                }
                return _rb;
            }
        }

        private void FixedUpdate()
        {
            if (updatesPerSecond < 1 || !TNManager.isInChannel || !tno.isMine || body == null) return;
            _nextSend -= Time.fixedDeltaTime;
            if (_nextSend > 0f) return;
            _nextSend = 1f / updatesPerSecond;

            bool sleeping = body.IsSleeping();
            if (sleeping && _wasSleeping) return;
            _wasSleeping = sleeping;
            if (body.position == _lastPos && body.rotation == _lastRot && !sleeping) return;
            Sync();
        }

        /// <summary>Sends the current state now (owner only).</summary>
        public void Sync()
        {
            if (!TNManager.isInChannel || body == null) return;
            _lastPos = body.position;
            _lastRot = body.rotation;
            tno.SendQuickly(RFC_SYNC, Target.OthersSaved, _lastPos, _lastRot, body.velocity, body.angularVelocity);
        }

        [RFC(RFC_SYNC)]
        private void OnSync(Vector3 pos, Quaternion rot, Vector3 vel, Vector3 angVel)
        {
            Rigidbody rb = body;
            if (rb == null)
            {
                transform.position = pos;
                transform.rotation = rot;
                return;
            }
            rb.position = pos;
            rb.rotation = rot;
            rb.velocity = vel;
            rb.angularVelocity = angVel;
            rb.transform.position = pos;
            rb.transform.rotation = rot;
        }
    }
}
