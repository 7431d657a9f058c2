/*
 * Owner-only state that each Execute reads the player's current state ID and advances the
 * last-collision tracking only when that ID is Idle or Movement. Air, frozen, overturned and death
 * spells therefore do not advance it.
 */
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player.State
{
    public class GlobalState : StateBase
    {
        /// <summary>
        /// Refreshed on every Execute; it carries nothing between calls.
        /// </summary>
        private StateID _currentStateID;

        public GlobalState(TNetPlayer tnetPlayer)
            : base (tnetPlayer)
        {
            id = StateID.Global;
        }

        public override void Enter()
        {
            
        }

        public override void Execute(float deltaTime)
        {
            if (tnetPlayer.IsMine())
            {
                _currentStateID = tnetPlayer.GetCurrentStateID();

                if(_currentStateID == StateID.Idle || _currentStateID == StateID.Movement)
                    tnetPlayer.UpdateLastCollisionPlayer(deltaTime);
            }
        }

        public override void Exit()
        {

        }

        public override bool MessageHandler(ELROREL.Core.Tool.FSMMessage message)
        {
            return false;
        }
    }
}
