/*
 * Timed buff that puts its player into the reverse state for six seconds and spawns a follower
 * entity at the player's rigidbody position. Enter and Exit pair the player's EnterReverseBuff and
 * ExitReverseBuff calls, and the entity's Dispose is added to the exit handler.
 */
using Assets.Game.Scripts.Player;
using UnityEngine;

namespace Assets.Game.Scripts.Buff
{
    public class Reverse : BuffBase
    {
        public Reverse( PlayerObject playerObject )
            :base( playerObject )
        {
            id = BuffType.Reverse;
        }

        public override void Enter( )
        {
            base.Enter( );
            duration = 6f;

            playerObject.EnterReverseBuff( );

            ReverseEntity entity = GameObject.Instantiate( GlobalRes.Instance.Buff_Reverse , playerObject.controller.myRigidbody.position , Quaternion.identity ) .GetComponent<ReverseEntity>( );
            entity.buff = this;
            onExitHandler += entity.Dispose;
        }
        public override void Execute( float deltaTime )
        {
            base.Execute( deltaTime );
        }
        public override void Exit()
        {
            base.Exit();

            playerObject.ExitReverseBuff( );
        }
      
    }
}
