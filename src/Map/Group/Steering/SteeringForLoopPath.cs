/*
 * Steers at full speed toward the current path point held by GroupObjectManager, moving to the
 * next point once within arriveDistance. In Loop mode the index wraps to the start; in PingPong it
 * reverses at either end.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Map.Group.Steering {
    /// <summary>
    /// 环路径
    /// </summary>
    [System.Serializable]
    public class SteeringForLoopPath : SteeringBase {
        /// <summary>
        /// 到达距离
        /// </summary>
        public float arriveDistance = 1;
        /// <summary>
        /// 模式
        /// </summary>
        public LoopMode mode = LoopMode.Loop;

        float _sqrArriveDistance;
        int _currentPointIndex;
        int _ppPlus;
        Vector3 _dis;

        public override void Init(GroupObject go) {
            base.Init(go);
            // Computed once in Init, so later changes to arriveDistance are not picked up.
            _sqrArriveDistance = arriveDistance * arriveDistance;
            _currentPointIndex = 0;
            _ppPlus = 1;
        }

        public override Vector3 Velocity() {
            velocity = Vector3.zero;
            _dis = GroupObjectManager.Instance.points[_currentPointIndex] - groupObject.controller.myTransform.position;
            if (_dis.sqrMagnitude < _sqrArriveDistance) {
                //循环
                if (mode == LoopMode.Loop) {
                    _currentPointIndex++;
                    if (_currentPointIndex > GroupObjectManager.Instance.points.Length - 1) {
                        _currentPointIndex = 0;
                    }
                }
                //pingpong
                else if (mode == LoopMode.PingPong) {
                    // E.g. with four points going forward, index 3 steps to 4, past the end, so it
                    // becomes 2 and the step flips to -1; going back, -1 becomes 1 and the step
                    // flips to +1.
                    _currentPointIndex += _ppPlus;
                    if (_currentPointIndex < 0) {
                        _currentPointIndex = 1;
                        _ppPlus = 1;
                    }
                    else if (_currentPointIndex > GroupObjectManager.Instance.points.Length - 1) {
                        _currentPointIndex = GroupObjectManager.Instance.points.Length - 2;
                        _ppPlus = -1;
                    }
                }
            }
            // Uses the offset to the point checked this call, not the newly chosen one; the new
            // target takes effect on the next recompute.
            velocity = _dis.normalized * groupObject.maxVelocity - groupObject.velocity;
            return velocity * weight;
        }
    }
}
