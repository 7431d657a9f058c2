/*
 * Fan buff lasting 8 seconds: the constructor spawns a FanEntity at the player's item hang point,
 * links it back to the buff, and registers its Dispose so that Exit destroys it.
 */
using System;
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.Player;
using UnityEngine;

namespace Assets.Game.Scripts.Buff
{
	public class Fan : BuffBase
	{
		public Fan (PlayerObject playerObject) : base (playerObject)
		{
			id = BuffType.Fan;
			var entity = UnityEngine.Object.Instantiate (GlobalRes.Instance.Buff_Fan, playerObject.controller.itemHangPoint.position, playerObject.controller.itemHangPoint.rotation).GetComponent ("FanEntity");
			FanEntity fanEntity = (FanEntity)entity;
			fanEntity.buff = this;
			this.onExitHandler += new System.Action (fanEntity.Dispose);
		}

		public override void Enter ()
		{
			base.Enter ();
			duration = 8;
			playerObject.EnterFanBuff ();
		}

		public override void Execute (float deltaTime)
		{
			base.Execute (deltaTime);
		}

		public override void Exit ()
		{
			// Runs the exit callbacks first, so the fan object is gone before the player leaves
			// the fan state and the vanish effect is spawned.
			base.Exit ();
			playerObject.ExitFanBuff ();
			if (playerObject != null && playerObject.controller.myGameObject.activeSelf) {
				UnityEngine.Object.Instantiate (GlobalRes.Instance.Effect_Disappear, playerObject.controller.itemHangPoint.position, Quaternion.identity);
			}
		}
	}
}
