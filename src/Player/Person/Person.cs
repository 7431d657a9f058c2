/*
 * Human-driven player that turns shared static input into forces on the car's rigidbody every
 * physics step. UI code writes the static joystick and key fields, and FixedTick reads them.
 * Joystick mode steers toward the stick direction and drives forward while KEY_UP is held. Button
 * mode maps the keys to a ControlInfo holding steering and forward force. The Reverse buff flips
 * the steering input, and Reset and OnDeath both clear the anger value kept by AngrySystem.
 */
using System;
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.GameLogicSystem;
using UnityEngine;

namespace Assets.Game.Scripts.Player.Person {
    public class Person : PlayerObject {
        /// <summary>
        /// These fields are static, so every Person shares one control mode and one input state.
        /// </summary>
        public static ControlMode CONTROL_MODE = ControlMode.Joystick;

        public static bool IS_JOYSTICK_CONTROL;
        public static Vector3 JOYSTICK_DIRECTION;
        public static float JOYSTICK_INTENSITY;
        public static bool KEY_LEFT;
        public static bool KEY_RIGHT;
        public static bool KEY_UP;
        public static bool KEY_DOWN;
        /// <summary>
        /// Heading gap in degrees at which joystick steering reaches full torque. Smaller gaps
        /// scale the torque down linearly.
        /// </summary>
        public const float ANGLE_THRESHOLD = 8f;

        private float _angleDifference, _angleThreshold, _angleIntensity;

        public override void Init() {
        }

        public override void Reset() {
            base.Reset();
            ResetJoystick();
            ResetKey();
            AngrySystem.Instance.ResetAngryValue();
        }

        public override void FixedTick(float deltaTime) {
            switch (CONTROL_MODE) {
                case ControlMode.Joystick:
                    runControlJoystick();
                    break;
                case ControlMode.Button:
                    setControlInfo(getControlInfo());
                    break;
            }
        }

        public override void SetCollisionEnter(Collision col) {
        }

        public override void OnDeath() {
            base.OnDeath();
            AngrySystem.Instance.ResetAngryValue();
        }

        public static void ResetJoystick() {
            IS_JOYSTICK_CONTROL = false;
            JOYSTICK_DIRECTION = Vector3.zero;
            JOYSTICK_INTENSITY = 0f;
        }

        public static void ResetKey() {
            bool def = false;
            KEY_DOWN = def;
            KEY_UP = def;
            KEY_RIGHT = def;
            KEY_LEFT = def;
        }

        private void runControlJoystick() {
            if (isOnTheGround) {
                if (IS_JOYSTICK_CONTROL) {
                    Vector3 direction = JOYSTICK_DIRECTION;
                    if (GetBuffType() == BuffType.Reverse) {
                        // A local copy is negated: the shared static keeps the finger's direction,
                        // which the UI writes only when the finger moves, so it must not flip on
                        // every physics step.
                        direction = -direction;
                    }
                    // This is the heading gap in [0,360). Car yaw 350 and stick yaw 10 give
                    // (360-350+10)%360 = 20; yaw 10 and stick 350 give 340. The stick's y
                    // component is used as world z.
                    _angleDifference = (360f - controller.myRigidbody.rotation.eulerAngles.y + Quaternion.LookRotation(new Vector3(direction.x, 0f, direction.y)).eulerAngles.y) % 360f;
                    // Folds the gap to its size in [0,180], so 340 becomes 20. With
                    // ANGLE_THRESHOLD 8 the intensity 20/8 is clamped to 1, while a 4 degree gap
                    // gives 0.5.
                    _angleThreshold = Mathf.Abs(_angleDifference > 180f ? _angleDifference - 360f : _angleDifference);
                    _angleIntensity = _angleThreshold / ANGLE_THRESHOLD;
                    _angleIntensity = _angleIntensity > 1f ? 1f : _angleIntensity;
                    // Gaps up to 180 turn the car positively about the up axis and larger gaps
                    // turn it negatively. Torque is added only while the spin in that direction is
                    // below maxSteeringVelocity.
                    if (_angleDifference <= 180f) {
                        if (controller.myRigidbody.angularVelocity.y < maxSteeringVelocity) {
                            controller.myRigidbody.AddRelativeTorque(Vector3.up * currentSteeringForce * _angleIntensity);
                        }
                    } else {
                        if (controller.myRigidbody.angularVelocity.y > -maxSteeringVelocity) {
                            controller.myRigidbody.AddRelativeTorque(Vector3.up * -currentSteeringForce * _angleIntensity);
                        }
                    }
                }
                // Joystick mode drives forward only with KEY_UP; it has no braking or reverse.
                if (KEY_UP) {
                    if (controller.myRigidbody.velocity.sqrMagnitude < currentMaxSQRVelocity) {
                        controller.myRigidbody.AddRelativeForce(Vector3.forward * currentForwardForce);
                    }
                }
            }
        }

        /// <summary>
        /// Force is added only while speed squared is under the current cap and the input is not
        /// near zero. The steering cap tests the absolute spin rate, so it limits both directions
        /// alike.
        /// </summary>
        private void setControlInfo(ControlInfo ci) {
            if (isOnTheGround) {
                if (GetBuffType() == BuffType.Reverse) {
                    ci.steering = -ci.steering;
                }
                if (controller.myRigidbody.velocity.sqrMagnitude < currentMaxSQRVelocity && !Mathf.Approximately(ci.forward, 0f)) {
                    controller.myRigidbody.AddRelativeForce(Vector3.forward * ci.forward);
                }
                if (Mathf.Abs(controller.myRigidbody.angularVelocity.y) < maxSteeringVelocity && !Mathf.Approximately(ci.steering, 0f)) {
                    controller.myRigidbody.AddRelativeTorque(Vector3.up * ci.steering);
                }
            }
        }

        /// <summary>
        /// Left beats right and up beats down when both keys are held. Left steering is negative,
        /// and reverse uses currentBackwardForce as the forward value.
        /// </summary>
        private ControlInfo getControlInfo() {
            ControlInfo ci = new ControlInfo();

            if (KEY_LEFT) {
                ci.steering = -currentSteeringForce;
            } else if (KEY_RIGHT) {
                ci.steering = currentSteeringForce;
            }

            if (KEY_UP) {
                ci.forward = currentForwardForce;
            } else if (KEY_DOWN) {
                ci.forward = currentBackwardForce;
            }

            return ci;
        }
    }
}
