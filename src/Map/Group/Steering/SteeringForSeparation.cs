using UnityEngine;

namespace Assets.Game.Scripts.Map.Group.Steering {
    /// <summary>
    /// 分离
    /// </summary>
    [System.Serializable]
    public class SteeringForSeparation : SteeringBase {
        /// <summary>
        /// 排斥距离
        /// </summary>
        public float rejectDistance = 1;
        /// <summary>
        /// 排斥倍值
        /// </summary>
        public float rejectMultiplier = 2;

        Vector3 _faceto;
        float _dis;

        public override Vector3 Velocity() {
            velocity = Vector3.zero;
            for (int i = groupObject.perception.groupObjects.Count - 1; i >= 0; i--) {
                _faceto = groupObject.controller.myTransform.position - groupObject.perception.groupObjects[i].controller.myTransform.position;
                _dis = _faceto.magnitude;
                // Each neighbour pushes away with strength 1/distance; a neighbour in the very
                // same position gives no direction, so it adds no push.
                if (_dis > 0) velocity += _faceto.normalized / _dis;
                if (_dis < rejectDistance) {
                    // Closer than rejectDistance, the total built so far is multiplied, including
                    // pushes from neighbours counted earlier.
                    velocity *= rejectMultiplier;
                }
            }
            return velocity * weight;
        }
    }
}
