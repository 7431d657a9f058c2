/*
 * Power visual that tracks the player's rigidbody position and rotation each frame and destroys
 * itself when the buff, its player or the player's active state is lost.
 */
using Assets.Game.Scripts.Player;
using UnityEngine;

namespace Assets.Game.Scripts.Buff
{
	[AddComponentMenu ("Game/Buff/PowerEntity")]
	public class PowerEntity : EntityBase
	{
		public PowerEntity ()
		{
		}


		public override void Init ()
		{
		}

		public override void Tick (float deltaTime)
		{
			if (buff != null && buff.playerObject != null && buff.playerObject.controller.myGameObject.activeSelf) {
				this.myTransform.position = buff.playerObject.controller.myRigidbody.position;
				this.myTransform.rotation = buff.playerObject.controller.myRigidbody.rotation;
			} else {
				Dispose ();
			}
		}

		public void Dispose ()
		{
			Destroy (myGameObject);
		}
	}
}
