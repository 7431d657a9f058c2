/*
 * Moves the AI to a point by turning toward it first and thrusting only once it faces the point
 * within angleThreshold. Tick returns true once the body is within seekThreshold of the point.
 * FollowPath chains these, one per waypoint.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Player.Computer.Action
{
    public class Seek : ActionBase
    {
        public float seekThreshold;
        public float angleThreshold;
        private Vector3 _targetPosition;
        private FaceToTarget _faceToTarget;
        private Forward _forward;

        public Seek(Computer computer, Vector3 targetPosition, float angleThreshold, float seekThreshold)
            : base(computer)
        {
            this.angleThreshold = angleThreshold;
            this.seekThreshold = seekThreshold;
            SetTargetPosition(targetPosition);
        }

        public override bool Tick(float deltaTime)
        {
            // Straight-line distance to the point, regardless of obstacles.
            if (Vector3.Distance(computer.controller.myRigidbody.position, _targetPosition) > seekThreshold)
            {
                // While the heading is off by more than the threshold, no forward force is
                // applied, so the body turns almost on the spot before moving.
                if (_faceToTarget.Tick(deltaTime))
                {
                    _forward.Tick(deltaTime);
                }
            }
            else
            {
                return true;
            }

            return false;
        }

        public override void Dispose()
        {
            if (_faceToTarget != null)
            {
                _faceToTarget.Dispose();
            }
            if (_forward != null)
            {
                _forward.Dispose();
            }
        }

        /// <summary>
        /// Builds new face and forward sub-actions for the point. It reads angleThreshold, which is
        /// why the constructor sets the thresholds before calling it.
        /// </summary>
        public void SetTargetPosition(Vector3 position)
        {
            _targetPosition = position;
            _faceToTarget = new FaceToTarget(computer, _targetPosition, angleThreshold);
            _forward = new Forward(computer);
        }

    }
}
