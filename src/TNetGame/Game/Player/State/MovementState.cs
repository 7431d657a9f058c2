/*
 * Movement state that turns exhaust emission on when entered and off when left. On the owning
 * client each frame it processes input, then picks the next transition: boundary first, then
 * frozen, then ground contact and sleep. An awake car on the ground stays here with no transition.
 */
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player.State
{
    public class MovementState : StateBase
    {
        public MovementState(TNetPlayer tnetPlayer) : base(tnetPlayer)
        {
            id = StateID.Movement;
        }

        public override void Enter()
        {
            // Enter and Exit are not gated by IsMine, so the exhaust follows the state on every
            // copy of the player that runs this machine.
            if (!tnetPlayer.controller.isExhaustsEmit)
            {
                tnetPlayer.controller.isExhaustsEmit = true;
            }
        }

        public override void Execute(float deltaTime)
        {
            if (tnetPlayer.IsMine())
            {
                tnetPlayer.ProcessPlayerInput();

                if (tnetPlayer.isOutTheBoundary)
                {
                    tnetPlayer.PerformTransition(TransitionID.OutTheBoundary);
                }
                else if (tnetPlayer.isFrozen)
                {
                    tnetPlayer.PerformTransition(TransitionID.Frozen);
                }
                else if (tnetPlayer.isOnTheGround)
                {
                    // A sleeping car on the ground leaves for the sleeping transition; an awake
                    // one stays in Movement.
                    if (tnetPlayer.IsSleeping())
                        tnetPlayer.PerformTransition(TransitionID.SleepingOnTheGround);
                }
                else if (!tnetPlayer.isOnTheGround)
                {
                    // The airborne cases match IdleState: awake goes to MovingInTheAir, sleeping
                    // to SleepingInTheAir.
                    if (!tnetPlayer.IsSleeping())
                        tnetPlayer.PerformTransition(TransitionID.MovingInTheAir);
                    else
                        tnetPlayer.PerformTransition(TransitionID.SleepingInTheAir);
                }
            }
        }

        public override void Exit()
        {
            if (tnetPlayer.controller.isExhaustsEmit)
            {
                tnetPlayer.controller.isExhaustsEmit = false;
            }   
        }

        public override bool MessageHandler(ELROREL.Core.Tool.FSMMessage message)
        {
            return false;
        }
    }
}
