/*
 * Unity component that caches the car's GameObject, Transform and Rigidbody in Awake. It also
 * exposes the visual parts that player scripts switch: exhaust particle systems, the idle
 * animation, the body renderer and its starting shader. PlayerObject reaches all of these through
 * its controller property, and the cached fields stay null until Awake has run.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Player {
    [AddComponentMenu("Game/Player/Controller")]
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(Collider))]
    public class Controller : MonoBehaviour {

        // Data
        private GameObject _myGameObject;
        private Transform _myTransform;
        private Rigidbody _myRigidbody;
        public Vector3 centerOfMass = new Vector3(0f, 0f, 0f);
        public Transform itemHangPoint;
        public Color mainColor;

        // Exhausts
        public ParticleSystem[] exhausts;

        // Animations
        public Animation carAnimation;
        public Renderer carRenderer;
        [HideInInspector]
        public Shader carShader;

        // Get local component
        public GameObject myGameObject {
            get {
                return _myGameObject;
            }
        }

        public Transform myTransform {
            get {
                return _myTransform;
            }
        }

        public Rigidbody myRigidbody {
            get {
                return _myRigidbody;
            }
        }

        /// <summary>
        /// Reading returns true if any exhaust emits, and false for an empty array. Writing sets
        /// every exhaust to the same state. The emission module is a struct that refers to its
        /// particle system, so setting enabled on the local copy still takes effect.
        /// </summary>
        public bool isExhaustsEmit {
            get {
                for (int i = 0; i < exhausts.Length; i++) {
                    if (exhausts[i].emission.enabled) {
                        return true;
                    }
                }
                return false;
            }
            set {
                for (int i = 0; i < exhausts.Length; i++) {
                    var e = exhausts[i].emission;
                    e.enabled = value;
                }
            }
        }

        private void Awake() {
            _myGameObject = gameObject;
            _myTransform = GetComponent<Transform>();
            _myRigidbody = GetComponent<Rigidbody>();
            // This is applied only in Awake, so later edits to centerOfMass do not reach the
            // rigidbody.
            _myRigidbody.centerOfMass = centerOfMass;
            // Reading .material gives the renderer its own material instance. The shader stored
            // here is the one resetFlip and the flip blink switch back to.
            carShader = carRenderer.material.shader;
        }
    }
}
