/*
 * Scene object tied to a Reverse buff. Each Tick it copies the player's rigidbody position onto
 * its own transform. It destroys its GameObject either through the buff's exit handler or by
 * itself once the buff, the player, or the player's active GameObject is gone.
 */
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Player.Person;
using Assets.Game.Scripts.Weapon;
using DG.Tweening;
using System;
using UnityEngine;
using ELROREL.Core;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.Buff
{
    [AddComponentMenu( "Game/Buff/ReverseEntity" )]
    public class ReverseEntity : EntityBase
    {
        public ReverseEntity( )
        {
        }

        public override void Init( )
        {
        }

        public override void Tick( float deltaTime )
        {
            if( buff != null && buff.playerObject != null && buff.playerObject.controller.myGameObject.activeSelf )
            {
                myTransform.position = buff.playerObject.controller.myRigidbody.position;
            }
            else
            {
                Dispose( );
            }
        }

        public void Dispose( )
        {
            UnityEngine.Object.Destroy( myGameObject );
        }
    }
}
