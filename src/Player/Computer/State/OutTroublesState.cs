/*
 * Wanders at random until a complete navigation path exists from the player to the map center,
 * then signals Recovery. The RandomMove lives from Enter to Exit. The area test computes a path,
 * so it is polled only after more than 0.2 s has built up, not on every step.
 */
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.Player.Computer.Action;
using ELROREL.Core.Tool;

namespace Assets.Game.Scripts.Player.Computer.State {
    public class OutTroublesState : AIStateBase {
        private RandomMove _randomMove;
        private float _checkTimer;

        public OutTroublesState(Player.Computer.Computer computer)
            : base(computer) {
            id = StateID.OutTroubles;
        }

        public override void Enter() {
            _randomMove = new RandomMove(computer);
            _checkTimer = 0f;
        }

        public override void Execute(float deltaTime) {
            _randomMove.Tick(deltaTime);
            // The polling step resets the timer and drops its own deltaTime, so checks come
            // slightly more than 0.2 s apart.
            if (_checkTimer > 0.2f) {
                _checkTimer = 0f;
                if (computer.IsInTheMainArea()) {
                    computer.PerformTransition(TransitionID.Recovery);
                }
            } else {
                _checkTimer += deltaTime;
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
