/*
 * Pushes the AI's rigidbody along its own forward axis while it is grounded and slower than the
 * speed cap. Tick always returns true, so callers treat it as a single-step push rather than a
 * goal.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Player.Computer.Action
{
    public class Forward : ActionBase
    {
        public Forward(Computer computer)
            : base(computer)
        {
        }

        public override bool Tick(float deltaTime)
        {
            if (computer.isOnTheGround)
            {
                // Squared speed is compared against a squared cap, so no square root is needed.
                if (computer.controller.myRigidbody.velocity.sqrMagnitude < computer.currentMaxSQRVelocity)
                {
                    computer.controller.myRigidbody.AddRelativeForce(Vector3.forward * computer.currentForwardForce);
                }
            }

            return true;
        }

        public override void Dispose()
        {
        }
    }
}
