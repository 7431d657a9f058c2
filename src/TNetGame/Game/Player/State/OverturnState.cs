/*
 * Overturned state that flashes the car on every copy by swapping its own shader with a highlight
 * shader about every 0.2 seconds. On the owning client a 3 second timer resets the player to a
 * random position. Until then the usual boundary, frozen, ground and sleep checks can end the
 * state early. Exit puts back the car's own shader, so the highlight never stays after leaving.
 */
using UnityEngine;

using Assets.Game.Scripts.TNetGame.Enumeration;

namespace Assets.Game.Scripts.TNetGame.Game.Player.State
{
    public class OverturnState : StateBase
    {
        private float _resetTimer;
        private float _highLightTimer;

        public OverturnState(TNetPlayer tnetPlayer) : base(tnetPlayer)
        {
            id = StateID.Overturn;
        }

        public override void Enter()
        {
            _highLightTimer = 0f;
            // Starts on the highlight shader so the flash shows at once.
            tnetPlayer.controller.carRenderer.material.shader = GlobalRes.Instance.Shader_HighLight;

            if (tnetPlayer.IsMine())
            {
                _resetTimer = 0f;
            }
        }

        public override void Execute(float deltaTime)
        {
            // The timer resets to zero and drops any overshoot; at 60 frames per second it needs
            // about 12 increments to pass 0.2, and the swap happens on the call after that.
            if (_highLightTimer >= 0.2f)
            {
                _highLightTimer = 0f;

                // Compares against the stored car shader, so any other shader, including the
                // highlight, is switched back to it.
                if (tnetPlayer.controller.carRenderer.material.shader == tnetPlayer.controller.carShader)
                    tnetPlayer.controller.carRenderer.material.shader = GlobalRes.Instance.Shader_HighLight;
                else
                    tnetPlayer.controller.carRenderer.material.shader = tnetPlayer.controller.carShader;
            }
            else
            {
                _highLightTimer += deltaTime;
            }

            if (tnetPlayer.IsMine())
            {
                // After 3 seconds the reset is called on every later call until the state changes,
                // and no transition checks run in that branch.
                if (_resetTimer >= 3f) tnetPlayer.ResetTNetPlayerToRandomPosition();
                else
                {
                    _resetTimer += deltaTime;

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
                        if (tnetPlayer.IsSleeping())
                            tnetPlayer.PerformTransition(TransitionID.SleepingOnTheGround);
                        else
                            tnetPlayer.PerformTransition(TransitionID.MovingOnTheGround);
                    }
                    else if (!tnetPlayer.isOnTheGround)
                    {
                        // An airborne car that is sleeping matches no transition here and stays
                        // overturned.
                        if (!tnetPlayer.IsSleeping())
                            tnetPlayer.PerformTransition(TransitionID.MovingInTheAir);
                    }
                }
            }
        }

        public override void Exit()
        {
            tnetPlayer.controller.carRenderer.material.shader = tnetPlayer.controller.carShader;
        }

        public override bool MessageHandler(ELROREL.Core.Tool.FSMMessage message)
        {
            return false;
        }
    }
}
