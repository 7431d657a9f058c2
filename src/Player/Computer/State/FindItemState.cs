/*
 * Drives a computer-controlled player toward the current item along a navigation mesh path. Enter
 * computes the path once, from the rigidbody position to the item, and builds a FollowPath only
 * when that path is complete. Execute leaves with NullTarget when the item disappears, NotFindPath
 * when no follower exists, and FollowPathComplete when the follower's Tick reports arrival. Exit
 * disposes the follower.
 */
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.Item;
using Assets.Game.Scripts.Player.Computer.Action;
using UnityEngine.AI;
using ELROREL.Core.Tool;

namespace Assets.Game.Scripts.Player.Computer.State {
    public class FindItemState : AIStateBase {
        private FollowPath _followPath;
        private NavMeshPath _path;

        public FindItemState(Player.Computer.Computer computer)
            : base(computer) {
            id = StateID.FindItem;
        }

        public override void Enter() {
            // The route is computed only on entry, so it is not refreshed while the state runs.
            _path = PlayerObject.GetNavMeshPath(computer.controller.myRigidbody.position, ItemManager.Instance.item.myTransform.position);
            if (_path.status == NavMeshPathStatus.PathComplete) {
                _followPath = new FollowPath(computer, _path.corners, 5f, 0.5f);
            }
        }

        public override void Execute(float deltaTime) {
            if (ItemManager.Instance.item == null) {
                computer.PerformTransition(TransitionID.NullTarget);
                return;
            }

            if (_followPath != null) {
                if (_followPath.Tick(deltaTime)) {
                    computer.PerformTransition(TransitionID.FollowPathComplete);
                }
            } else {
                // A partial or invalid path leaves _followPath null, so the first Execute after
                // Enter leaves this state.
                computer.PerformTransition(TransitionID.NotFindPath);
            }
        }

        public override void Exit() {
            if (_followPath != null) {
                _followPath.Dispose();
                _followPath = null;
            }
        }

        public override bool MessageHandler(FSMMessage message) {
            // Message id 0 sends the player into Insanity. Any other id is reported as unhandled
            // by returning false.
            if (message.id == 0) {
                computer.PerformTransition(TransitionID.Insanity);
                return true;
            }
            return false;
        }
    }
}
