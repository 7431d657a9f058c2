/*
 * Power buff lasting 10 seconds: Enter switches the player into the power state and spawns a
 * PowerEntity at the rigidbody pose. It registers the entity's Dispose so that the base Exit
 * destroys it before the player leaves the state.
 */
using System;
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.Player;
using UnityEngine;

namespace Assets.Game.Scripts.Buff
{
	public class Power : BuffBase
	{
		public Power (PlayerObject playerObject) : base (playerObject)
		{
			id = BuffType.Power;
		}

		public override void Enter ()
		{
			base.Enter ();
			duration = 10;
			playerObject.EnterPowerBuff ();
			var entity = UnityEngine.Object.Instantiate (GlobalRes.Instance.Buff_Power, playerObject.controller.myRigidbody.position, playerObject.controller.myRigidbody.rotation).GetComponent ("PowerEntity");
			PowerEntity powerEntity = (PowerEntity)entity;
			powerEntity.buff = this;
			this.onExitHandler += new System.Action (powerEntity.Dispose);
		}

		public override void Execute (float deltaTime)
		{
			base.Execute (deltaTime);
		}

		public override void Exit ()
		{
			base.Exit ();
			playerObject.ExitPowerBuff ();
		}
	}
}
