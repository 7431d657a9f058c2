/*
 * Steers toward the neighbours' average heading: the mean of their forward vectors minus this
 * object's own forward; with no neighbours it returns zero.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Map.Group.Steering {
    /// <summary>
    /// 队列(路径一致)
    /// </summary>
    [System.Serializable]
    public class SteeringForAlignment : SteeringBase {
        int _count;

        public override Vector3 Velocity() {
            velocity = Vector3.zero;
            _count = 0;
            for (int i = groupObject.perception.groupObjects.Count - 1; i >= 0; i--) {
                velocity += groupObject.perception.groupObjects[i].controller.myTransform.forward;
                _count++;
            }
            if (_count > 0) {
                velocity /= _count;
                // E.g. neighbours facing (0,0,1) and (1,0,0) average to (0.5,0,0.5); if this
                // object faces (0,0,1), the result is (0.5,0,-0.5).
                velocity -= groupObject.controller.myTransform.forward;
            }
            return velocity * weight;
        }
    }
}
