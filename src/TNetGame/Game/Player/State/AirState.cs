/*
 * Airborne state of the player's state machine, acting only on the owning client. It plays one
 * synced scream per spell in the air once IsTheGroundBelow reports false for a point one unit
 * above the rigidbody. It then checks boundary, frozen, ground contact and sleep in that priority
 * order to pick the next transition.
 */
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player.State
{
    public class AirState : StateBase
    {
        private bool _isCanScream;

        public AirState(TNetPlayer tnetPlayer)
            : base(tnetPlayer)
        {
            id = StateID.Air;
        }

        public override void Enter()
        {
            if (tnetPlayer.IsMine())
            {
                // Rearmed on every entry, so each spell in the air can scream at most once.
                _isCanScream = true;
            }
        }

        public override void Execute(float deltaTime)
        {
            if (tnetPlayer.IsMine())
            {
                if (_isCanScream && !TNetPlayer.IsTheGroundBelow(tnetPlayer.controller.myRigidbody.position + Vector3.up))
                {
                    _isCanScream = false;
                    // Random.Range with int bounds excludes the upper bound, so the index stays
                    // within Sound_Screams; index, pitch and volume are all chosen here and passed
                    // to SyncScream.
                    int index = Random.Range(0, GlobalRes.Instance.Sound_Screams.Length);
                    float pitch = ELROREL.Core.gbb.GetRandomPitch(0.2f);
                    float volume = Random.Range(0.6f, 1f);
                    tnetPlayer.SyncScream(index, pitch, volume);
                }

                // The order sets priority: leaving the boundary wins over being frozen, which wins
                // over landing.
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
                else if (!tnetPlayer.isOnTheGround && tnetPlayer.IsSleeping())
                {
                    // An awake car still in the air matches no branch, so the state holds.
                    tnetPlayer.PerformTransition(TransitionID.SleepingInTheAir);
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
