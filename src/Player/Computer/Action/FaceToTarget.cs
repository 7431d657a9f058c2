/*
 * Turns the AI's rigidbody about its vertical axis until it faces a target point, one physics step
 * per Tick. Tick returns true only while the body is grounded and the heading error is below the
 * threshold. While the body is still turning or is off the ground, Tick returns false, which
 * callers such as Seek use to hold back thrust.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Player.Computer.Action
{
    public class FaceToTarget : ActionBase
    {
        public Vector3 targetPosition;
        /// <summary>
        /// Heading error, in degrees, that is accepted as facing the target.
        /// </summary>
        public float angleThreshold;

        private float _angleDifference;
        /// <summary>
        /// Despite its name, this holds the signed heading error, folded into the range -180 to
        /// 180.
        /// </summary>
        private float _angleThreshold;

        public FaceToTarget(Computer computer, Vector3 targetPosition, float angleThreshold)
            : base(computer)
        {
            this.targetPosition = targetPosition;
            this.angleThreshold = angleThreshold;
        }

        public override bool Tick(float deltaTime)
        {
            if (computer.isOnTheGround)
            {
                // Clockwise heading error from the current yaw to the yaw that looks at the
                // target, in the range 0 to 360. With yaw 350 and target 10: (360 - 350 + 10) %
                // 360 = 20. With yaw 10 and target 350: 700 % 360 = 340.
                _angleDifference = (360f - computer.controller.myRigidbody.rotation.eulerAngles.y + Quaternion.LookRotation(targetPosition - computer.controller.myRigidbody.position).eulerAngles.y) % 360;
                // Values above 180 are shifted down, so 340 becomes -20 and the comparison uses
                // the shorter way round.
                _angleThreshold = _angleDifference > 180 ? _angleDifference - 360 : _angleDifference;
                if (Mathf.Abs(_angleThreshold) >= angleThreshold)
                {
                    if (_angleDifference <= 180)
                    {
                        // Torque is added only while the spin is below the cap. This limits the
                        // turn rate without clamping the angular velocity.
                        if (computer.controller.myRigidbody.angularVelocity.y < computer.maxSteeringVelocity)
                        {
                            computer.controller.myRigidbody.AddRelativeTorque(Vector3.up * computer.currentSteeringForce);
                        }
                    }
                    else
                    {
                        if (computer.controller.myRigidbody.angularVelocity.y > -computer.maxSteeringVelocity)
                        {
                            computer.controller.myRigidbody.AddRelativeTorque(Vector3.up * -computer.currentSteeringForce);
                        }
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        public override void Dispose()
        {
        }
    }
}
