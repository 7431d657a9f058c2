/*
 * Pushes any rigidbody inside this trigger with a fixed world-space force, once on entry when
 * isConstant is false, or on every physics step it stays when isConstant is true.
 */
using UnityEngine;
using Assets.Scripts.Debuger;

namespace Assets.Game.Scripts.Map.MapExtend {
    /// <summary>
    /// 作用于物体的外力
    /// </summary>
    [AddComponentMenu("Game/Map/MapExtend/ExternalForce")]
    public class ExternalForce : ExtensionMonoBehaviour {
        Rigidbody _attachedRigidbody;

        /// <summary>
        /// 作用力是否是持续的
        /// </summary>
        public bool isConstant = true;
        /// <summary>
        /// 作用力
        /// </summary>
        public Vector3 force = new Vector3(0, 0, 0);

        void OnTriggerEnter(Collider col) {
            if (!isConstant) {
                addForce(col);
            }
        }

        void OnTriggerStay(Collider col) {
            if (isConstant) {
                addForce(col);
            }
        }

        void addForce(Collider col) {
            //Rididbody
            _attachedRigidbody = col.attachedRigidbody;
            // Colliders without a rigidbody are ignored; a body with several colliders inside gets
            // the force once per collider.
            if (_attachedRigidbody == null) {
                return;
            }
            _attachedRigidbody.AddForce(force);
        }
    }
}
