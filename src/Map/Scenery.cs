/*
 * Makes a rigidbody prop that leaves the scene in one of two ways: it enters a trigger tagged
 * "Boundary", or something hits it hard enough to break it. Both paths spawn an optional effect,
 * play an optional sound at a randomised pitch and then destroy the object. Awake must run first,
 * because both paths read the rigidbody it caches.
 */
using UnityEngine;
using Assets.Game.Scripts.Effect;

namespace Assets.Game.Scripts.Map
{
    [AddComponentMenu("Game/Map/Scenery")]
    [RequireComponent(typeof(Rigidbody))]
    public class Scenery : ExtensionMonoBehaviour
    {
        private Rigidbody _myRigidbody;
        /// <summary>
        /// This value is compared with the squared relative speed of a collision, so 25 breaks the
        /// object above 5 units per second. Zero or below turns breaking off.
        /// </summary>
        public float brokenForce;
        /// <summary>
        /// The colour, size and count are passed to the broken effect's Play call when the object
        /// breaks.
        /// </summary>
        public Color blockColor;
        public float blockSpeed;
        public float blockSize;
        public int blockCount;
        /// <summary>
        /// Local-space centre of mass applied in Awake. The zero default puts it at the object's
        /// origin.
        /// </summary>
        public Vector3 centerOfMass = new Vector3(0, 0, 0);

        public AudioClip soundBroken;
        public AudioClip soundDropCollision;
        public GameObject effectDropCollision;

        public Rigidbody myRigidbody
        {
            get
            {
                return _myRigidbody;
            }
        }

        private void Awake()
        {
            _myRigidbody = GetComponent<Rigidbody>();
            // Assigning this replaces the centre of mass that Unity computes from the colliders.
            _myRigidbody.centerOfMass = centerOfMass;
        }

        void OnTriggerEnter(Collider col)
        {
            if(col.CompareTag("Boundary"))
            {
                if(effectDropCollision != null)
                {
                    // Spawned at the rigidbody's position with no rotation.
                    Instantiate<GameObject>(effectDropCollision, myRigidbody.position, Quaternion.identity);
                }
                if (soundDropCollision != null)
                {
                    ELROREL.Core.gbb.GetSoundManager.PlayEF(soundDropCollision, ELROREL.Core.gbb.GetRandomPitch(0.2f), 1);
                }
                Destroy(myGameObject);
            }
        }

        void OnCollisionEnter(Collision col)
        {
            // Squared speed is compared so that no square root is taken.
            if(brokenForce > 0)
            {
                if (col.relativeVelocity.sqrMagnitude > brokenForce)
                {
                    GameObject obj = Instantiate<GameObject>(GlobalRes.Instance.Effect_Broken, myRigidbody.position, Quaternion.identity);
                    obj.GetComponent<Broken>().Play(blockColor, blockSize, blockCount);
                    if (soundBroken != null)
                    {
                        ELROREL.Core.gbb.GetSoundManager.PlayEF(soundBroken, ELROREL.Core.gbb.GetRandomPitch(0.2f), 1);
                    }
                    Destroy(myGameObject);
                }
            }
        }

    }
}
