/*
 * Frozen state with empty Enter and Exit. On the owning client each frame, leaving the boundary
 * comes first; otherwise the thaw transition fires as soon as isFrozen clears.
 */
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player.State
{
    public class FrozenState : StateBase
    {
        public FrozenState(TNetPlayer tnetPlayer) : base(tnetPlayer)
        {
            id = StateID.Frozen;
        }

        public override void Enter()
        {
            
        }

        public override void Execute(float deltaTime)
        {
            if (tnetPlayer.IsMine())
            {
                if (tnetPlayer.isOutTheBoundary)
                {
                    tnetPlayer.PerformTransition(TransitionID.OutTheBoundary);
                }
                else if (!tnetPlayer.isFrozen)
                {
                    // Thaw is the only exit besides the boundary; ground and sleep checks are left
                    // to the state that follows.
                    tnetPlayer.PerformTransition(TransitionID.Thaw);
                }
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
