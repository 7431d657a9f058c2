/*
 * Moves the computer-controlled player at random while its buff is Reverse, and signals Recovery
 * as soon as the buff type changes. A RandomMove is created on each Enter and disposed on Exit, so
 * Exit must follow Enter.
 */
using System;
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.Player.Computer.Action;
using ELROREL.Core.Tool;

namespace Assets.Game.Scripts.Player.Computer.State {
    public class InsanityState : AIStateBase {
        private RandomMove _randomMove;

        public InsanityState(Player.Computer.Computer computer)
            : base(computer) {
            id = StateID.Insanity;
        }

        public override void Enter() {
            _randomMove = new RandomMove(computer);
        }

        public override void Execute(float deltaTime) {
            _randomMove.Tick(deltaTime);
            // The move is ticked before the buff check, so the step on which the buff ends still
            // gets one random move.
            if (computer.GetBuffType() != BuffType.Reverse) {
                computer.PerformTransition(TransitionID.Recovery);
            }
        }

        public override void Exit() {
            _randomMove.Dispose();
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
