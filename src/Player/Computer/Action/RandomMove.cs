/*
 * Wanders without an end. It drives forward every step and steers one way for a random spell, then
 * picks a new direction and spell. Tick always returns true, and steering time only counts while
 * the body is grounded.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Player.Computer.Action
{
    public class RandomMove : ActionBase
    {
        private Forward _forward;
        private bool _isChange;
        private float _timer;
        private float _duration;

        public RandomMove(Computer computer)
            : base(computer)
        {
            _forward = new Forward(computer);
            change();
        }

        public override bool Tick(float deltaTime)
        {
            // Forward does its own ground check, so it is called before this method's own check.
            _forward.Tick(deltaTime);

            if (computer.isOnTheGround)
            {
                if (_timer < _duration)
                {
                    _timer += deltaTime;
                    // The absolute spin is used, so the cap holds whichever way the body turns.
                    if (Mathf.Abs(computer.controller.myRigidbody.angularVelocity.y) < computer.maxSteeringVelocity)
                    {
                        if (_isChange)
                        {
                            computer.controller.myRigidbody.AddRelativeTorque(Vector3.up * computer.currentSteeringForce);
                        }
                        else
                        {
                            computer.controller.myRigidbody.AddRelativeTorque(Vector3.up * -computer.currentSteeringForce);
                        }
                    }
                }
                else
                {
                    // The step that rolls a new spell adds no torque. Steering resumes on the next
                    // grounded step.
                    change();
                }
            }

            return true;
        }

        public override void Dispose()
        {
            if (_forward != null)
            {
                _forward.Dispose();
            }
        }

        /// <summary>
        /// Each spell lasts 0.5 to 1.5 seconds, and the turn direction is a 50/50 choice.
        /// </summary>
        private void change()
        {
            _timer = 0;
            _duration = UnityEngine.Random.Range(0.5f, 1.5f);
            _isChange = UnityEngine.Random.value < 0.5f ? true : false;
        }
    }
}
