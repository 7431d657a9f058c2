/*
 * Rams the current target head-on by turning toward it and thrusting, for a random time drawn from
 * the computer's collision range. Roughly every 0.1 seconds it re-aims at the target's latest
 * position and asks for a NavMesh path. A complete path with more than two corners means the
 * straight run is blocked, so control returns to FindTarget. It goes back to Wait when time runs
 * out or the target is gone or cannot be collided with, and a message with id 0 sends it to
 * Insanity.
 */
using UnityEngine;

using ELROREL.Core.Tool;

using Assets.Game.Scripts.Player.Computer.Action;
using UnityEngine.AI;
using Assets.Game.Scripts.Player.Person;

namespace Assets.Game.Scripts.Player.Computer.State
{
    public class CollisionTargetState : AIStateBase
    {
        private FaceToTarget _faceToTarget;
        private Forward _forward;
        private NavMeshPath _path;

        private float _timer;
        private float _duration;
        private float _resetTimer;

        public CollisionTargetState(Computer computer)
            : base(computer)
        {
            id = StateID.CollisionTarget;
        }

        public override void Enter()
        {
            _timer = 0;
               // With the default range of 3 to 3, the chase always lasts 3 seconds.
               _duration = UnityEngine.Random.Range(computer.collisionMinTime, computer.collisionMaxTime);
               _resetTimer = 0;

            // Aims at the target's position on entry, with a 10-degree tolerance. Execute moves
            // this point as the target moves.
            _faceToTarget = new FaceToTarget(computer, computer.target.controller.myRigidbody.position, 10);
            _forward = new Forward(computer);
        }

        public override void Execute(float deltaTime)
        {
            if (computer.target != null)
            {
                if (computer.target.IsCanCollision())
                {
                    if (_timer < _duration)
                    {
                        _timer += deltaTime;
                        // The refresh is throttled so the path query runs only after more than 0.1
                        // seconds has built up, not on every physics step.
                        if (_resetTimer > 0.1f)
                        {
                            _resetTimer = 0;
                            _faceToTarget.targetPosition = computer.target.controller.myRigidbody.position;
                            _path = PlayerObject.GetNavMeshPath(computer.controller.myRigidbody.position, computer.target.controller.myRigidbody.position);
                            // A path with no turns has exactly two corners, its start and its end.
                            // More corners mean something lies between, and a straight ram cannot
                            // get through.
                            if (_path.status == NavMeshPathStatus.PathComplete && _path.corners.Length > 2)
                            {
                                computer.PerformTransition(TransitionID.ContinueFind);
                            }
                        }
                        else
                        {
                            _resetTimer += deltaTime;
                        }

                        // Steering and thrust still run on the step in which a transition is
                        // requested.
                        if (_faceToTarget.Tick(deltaTime))
                        {
                            _forward.Tick(deltaTime);
                        }
                    }
                    else
                    {
                        // The chase time is used up, so the state hands over to Wait for a rest.
                        computer.PerformTransition(TransitionID.NeedRest);
                    }
                }
                else
                {
                    computer.PerformTransition(TransitionID.NullTarget);
                }
            }
            else
            {
                computer.PerformTransition(TransitionID.NullTarget);
            }
        }

        public override void Exit()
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

        public override bool MessageHandler(FSMMessage message)
        {
            // Returns true to mark the message as handled. Every other id is left unhandled.
            if (message.id == 0)
            {
                computer.PerformTransition(TransitionID.Insanity);
                return true;
            }

            return false;
        }
    }
}
