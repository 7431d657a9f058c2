/*
 * Idle state that crossfades the car to the "wait" animation on entry and stops the animation on
 * exit. On the owning client each frame it handles input first. It then leaves for the boundary,
 * frozen, moving-on-ground or airborne transitions in that priority order.
 */
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player.State
{
    public class IdleState : StateBase
    {
        public IdleState(TNetPlayer tnetPlayer) : base(tnetPlayer)
        {
            id = StateID.Idle;
        }

        public override void Enter()
        {
            // Enter is not gated by IsMine, so every copy of this player plays the animation.
            tnetPlayer.controller.carAnimation.CrossFade("wait");
        }

        public override void Execute(float deltaTime)
        {
            if (tnetPlayer.IsMine())
            {
                // Input is processed before the transition checks, so this frame's input still
                // applies even when the state changes.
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
                    // A sleeping car on the ground stays idle; only an awake one switches to
                    // movement.
                    if (!tnetPlayer.IsSleeping())
                        tnetPlayer.PerformTransition(TransitionID.MovingOnTheGround);
                }
                else if (!tnetPlayer.isOnTheGround)
                {
                    if(!tnetPlayer.IsSleeping())
                        tnetPlayer.PerformTransition(TransitionID.MovingInTheAir);
                    else
                        tnetPlayer.PerformTransition(TransitionID.SleepingInTheAir);
                }
            }
        }

        public override void Exit()
        {
            tnetPlayer.controller.carAnimation.Stop();
        }

        public override bool MessageHandler(ELROREL.Core.Tool.FSMMessage message)
        {
            return false;
        }
    }
}
