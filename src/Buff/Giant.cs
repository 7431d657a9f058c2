/*
 * Giant buff lasting 10 seconds with no scene object: Enter and Exit only switch the player's
 * giant state, and the base Execute handles timing and release.
 */
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.Player;
using UnityEngine;

namespace Assets.Game.Scripts.Buff
{
	public class Giant : BuffBase
	{
		public Giant (PlayerObject playerObject) : base (playerObject)
		{
			id = BuffType.Giant;
		}

		public override void Enter ()
		{
			base.Enter ();
			duration = 10;
			playerObject.EnterGiantBuff ();
		}

		public override void Execute (float deltaTime)
		{
			base.Execute (deltaTime);

		}

		public override void Exit ()
		{
			base.Exit ();
			playerObject.ExitGiantBuff ();
		}
	}
}
