/*
 * Steers toward the neighbours' centroid at full speed, returning the difference from the current
 * velocity; with no neighbours it returns zero.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Map.Group.Steering {
    /// <summary>
    /// 凝聚(朝向大部队中心)
    /// </summary>
    [System.Serializable]
    public class SteeringForCohesion : SteeringBase {
        Vector3 _center;
        public override Vector3 Velocity() {
            velocity = Vector3.zero;
            _center = Vector3.zero;
            int _count = 0;
            for (int i = groupObject.perception.groupObjects.Count - 1; i >= 0; i--) {
                _center += groupObject.perception.groupObjects[i].controller.myTransform.position;
                _count++;
            }
            if (_count > 0) {
                _center /= _count;
                // E.g. centroid straight ahead, maxVelocity 10, current velocity (0,0,4): desired
                // (0,0,10), result (0,0,6) before weight.
                velocity = (_center - groupObject.controller.myTransform.position).normalized * groupObject.maxVelocity - groupObject.velocity;
            }
            return velocity * weight;
        }
    }
}
