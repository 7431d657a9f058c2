/*
 * Produces a meandering steer: a target jitters randomly over a sphere of wanderRadius placed
 * wanderDistance ahead along the current velocity, and the result steers toward it at full speed
 * minus the current velocity.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Map.Group.Steering {
    /// <summary>
    /// 漫步
    /// </summary>
    [System.Serializable]
    public class SteeringForWander : SteeringBase {
        /// <summary>
        /// 游走半径
        /// </summary>
        public float wanderRadius;
        /// <summary>
        /// 漫游距离
        /// </summary>
        public float wanderDistance;
        /// <summary>
        /// 漫游的抖动
        /// </summary>
        public float wanderJitter;

        Vector3 _sphereTarget;
        Vector3 _wanderTarget;

        public override Vector3 Velocity() {
            _sphereTarget += Random.insideUnitSphere * wanderJitter;
            // Re-projected onto the sphere after each jitter, so the point walks around it instead
            // of drifting off.
            _sphereTarget = _sphereTarget.normalized * wanderRadius;
            _wanderTarget = groupObject.velocity.normalized * wanderDistance + _sphereTarget + groupObject.controller.myTransform.position;
            return ((_wanderTarget - groupObject.controller.myTransform.position).normalized * groupObject.maxVelocity - groupObject.velocity) * weight;
        }
    }
}
