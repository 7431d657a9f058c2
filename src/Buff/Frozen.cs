/*
 * Freeze buff lasting 4 seconds: Enter puts the player in the frozen state, spawns a FrozenEntity
 * at the rigidbody pose with a creation effect, and registers the entity's Dispose for Exit. Exit
 * destroys the entity and spawns a breaking effect if the player is still active.
 */
using System;
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.Player;
using UnityEngine;

namespace Assets.Game.Scripts.Buff
{
	public class Frozen : BuffBase
	{
		public Frozen (PlayerObject playerObject) : base (playerObject)
		{
			id = BuffType.Frozen;
		}

		public override void Enter ()
		{
			base.Enter ();
			duration = 4;
			playerObject.EnterFrozenBuff ();

			// Created in Enter rather than in the constructor, so the entity and effect appear
			// only when Enter runs.
			var entity = UnityEngine.Object.Instantiate (GlobalRes.Instance.Buff_Frozen, playerObject.controller.myRigidbody.position, playerObject.controller.myRigidbody.rotation).GetComponent ("FrozenEntity");
			FrozenEntity frozenEntity = (FrozenEntity)entity;
			frozenEntity.buff = this;
			this.onExitHandler += new System.Action (frozenEntity.Dispose);
			UnityEngine.Object.Instantiate (GlobalRes.Instance.Buff_Frozen_Create, playerObject.controller.myRigidbody.position, Quaternion.identity);
		}

		public override void Execute (float deltaTime)
		{
			base.Execute (deltaTime);
		}

		public override void Exit ()
		{
			base.Exit ();
			playerObject.ExitFrozenBuff ();
			if (playerObject.controller.myGameObject.activeSelf) {
				UnityEngine.Object.Instantiate (GlobalRes.Instance.Buff_Frozen_Broken, playerObject.controller.myRigidbody.position, playerObject.controller.myRigidbody.rotation);
			}
		}
	}
}
