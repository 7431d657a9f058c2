/*
 * Idles the computer-controlled player for a random time between waitMinTime and waitMaxTime, then
 * picks the next state. A player on the ground but outside the main area goes to InTheTroubles.
 * Otherwise the choice depends on whether an item exists and is wanted, and whether GetTarget
 * returns a player. Half of the entries also request a Bored expression, which PlayExpression
 * ignores while its cooldown runs.
 */
using System;
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.Item;
using Assets.Game.Scripts.UI;
using ELROREL.Core.Tool;

namespace Assets.Game.Scripts.Player.Computer.State {
    public class WaitState : AIStateBase {
        private float _timer;
        private float _duration;

        public WaitState(Player.Computer.Computer computer)
            : base(computer) {
            id = StateID.Wait;
        }

        public override void Enter() {
            _timer = 0f;
            _duration = UnityEngine.Random.Range(computer.waitMinTime, computer.waitMaxTime);
            if (UnityEngine.Random.value < 0.5f) {
                computer.PlayExpression(ExpressionType.Bored);
            }
        }

        public override void Execute(float deltaTime) {
            if (_timer >= _duration) {
                // The troubles test needs the player to be grounded, so an airborne player falls
                // through to the item and target choices.
                if (computer.isOnTheGround && !computer.IsInTheMainArea()) {
                    computer.PerformTransition(TransitionID.InTheTroubles);
                } else {
                    PlayerObject player = computer.GetTarget();
                    // When an item is wanted and a target exists, a coin flip decides between
                    // them. When no item is wanted, an existing target is always chased, and with
                    // no target the state reports NullTarget.
                    if (ItemManager.Instance.item != null && computer.isNeedDiscoveryItem) {
                        if (player == null) {
                            computer.PerformTransition(TransitionID.DiscoveryItem);
                        } else {
                            if (UnityEngine.Random.value < 0.5f) {
                                // The target is set before the transition because FindTargetState
                                // plans its path to computer.target on Enter.
                                computer.SetTarget(player);
                                computer.PerformTransition(TransitionID.DiscoveryTarget);
                            } else {
                                computer.PerformTransition(TransitionID.DiscoveryItem);
                            }
                        }
                    } else if (player == null) {
                        computer.PerformTransition(TransitionID.NullTarget);
                    } else {
                        computer.SetTarget(player);
                        computer.PerformTransition(TransitionID.DiscoveryTarget);
                    }
                }
            } else {
                _timer += deltaTime;
            }
        }

        public override void Exit() {
        }

        public override bool MessageHandler(FSMMessage message) {
            if (message.id == 0) {
                computer.PerformTransition(TransitionID.Insanity);
                return true;
            }
            return false;
        }
    }
}
