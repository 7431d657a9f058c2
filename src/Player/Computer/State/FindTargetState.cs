/*
 * Chases the computer's current target for a random time between findMinTime and findMaxTime, and
 * plans the route again about every half second. Execute checks, in order: NullTarget when the
 * target is gone or cannot be hit, NeedRest once the time runs out, NotFindPath when the latest
 * path is incomplete, and CanCollision when the follower arrives or none was built. setFollowPath
 * owns _followPath. It disposes the previous follower before building a new one, so only one is
 * alive at a time.
 */
using System;
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.Player.Computer.Action;
using UnityEngine;
using UnityEngine.AI;
using ELROREL.Core.Tool;

namespace Assets.Game.Scripts.Player.Computer.State {
    public class FindTargetState : AIStateBase {
        private FollowPath _followPath;
        private NavMeshPath _path;
        private float _timer;
        private float _duration;
        private float _resetPathTimer;

        public FindTargetState(Player.Computer.Computer computer)
            : base(computer) {
            id = StateID.FindTarget;
        }

        public override void Enter() {
            _timer = 0f;
            // The duration is drawn once per entry and stays fixed for the whole visit.
            _duration = UnityEngine.Random.Range(computer.findMinTime, computer.findMaxTime);
            _resetPathTimer = 0f;
            setFollowPath();
        }

        public override void Execute(float deltaTime) {
            if (computer.target == null || !computer.target.IsCanCollision()) {
                computer.PerformTransition(TransitionID.NullTarget);
                return;
            }

            if (_timer < _duration) {
                _timer += deltaTime;
                // The route is rebuilt once _resetPathTimer passes 0.5 s. That step resets the
                // timer and drops its deltaTime, so rebuilds come slightly more than half a second
                // apart.
                if (_resetPathTimer > 0.5f) {
                    _resetPathTimer = 0f;
                    setFollowPath();
                } else {
                    _resetPathTimer += deltaTime;
                }

                if (_path.status == NavMeshPathStatus.PathComplete) {
                    // A complete path with no follower means setFollowPath saw two corners or
                    // fewer, a straight run to the target, so control passes at once to the
                    // collision behaviour.
                    if (_followPath == null) {
                        computer.PerformTransition(TransitionID.CanCollision);
                    } else {
                        if (_followPath.Tick(deltaTime)) {
                            computer.PerformTransition(TransitionID.CanCollision);
                        }
                    }
                } else {
                    computer.PerformTransition(TransitionID.NotFindPath);
                }
            } else {
                computer.PerformTransition(TransitionID.NeedRest);
            }
        }

        public override void Exit() {
            if (_followPath != null) {
                _followPath.Dispose();
            }
        }

        public override bool MessageHandler(FSMMessage message) {
            if (message.id == 0) {
                computer.PerformTransition(TransitionID.Insanity);
                return true;
            }
            return false;
        }

        private void setFollowPath() {
            if (_followPath != null) {
                _followPath.Dispose();
                _followPath = null;
            }

            _path = PlayerObject.GetNavMeshPath(computer.controller.myRigidbody.position, computer.target.controller.myRigidbody.position);
            // The last corner is dropped. With corners A,B,C,D the follower gets A,B,C, so it
            // stops at the last bend before the target. Requiring more than two corners keeps at
            // least two points in the trimmed array.
            if (_path.status == NavMeshPathStatus.PathComplete && _path.corners.Length > 2) {
                var corners = new Vector3[_path.corners.Length - 1];
                for (int i = 0; i < corners.Length; i++) {
                    corners[i] = _path.corners[i];
                }
                _followPath = new FollowPath(computer, corners, 5f, 0.5f);
            }
        }
    }
}
