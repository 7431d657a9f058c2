/*
 * Fan object carried by a player: each frame it copies the hang point pose and destroys itself
 * once its buff or player is gone or inactive. While colliders stay in its trigger, it pushes
 * other players and loose rigidbodies along its forward axis.
 */
using Assets.Game.Scripts.Player;
using UnityEngine;

namespace Assets.Game.Scripts.Buff
{
	[AddComponentMenu ("Game/Buff/FanEntity")]
	public class FanEntity : EntityBase
	{
		public float force;
		public float maxForceDistance;

		public FanEntity ()
		{
		}

		public override void Init ()
		{
		}

		public override void Tick (float deltaTime)
		{
			if (buff != null && buff.playerObject != null && buff.playerObject.controller.myGameObject.activeSelf) {
				this.myTransform.position = buff.playerObject.controller.itemHangPoint.position;
				this.myTransform.rotation = buff.playerObject.controller.itemHangPoint.rotation;
			} else {
				Dispose ();
			}
		}

		public void Dispose ()
		{
			Destroy (myGameObject);
		}

		private Rigidbody _attachRigidbody;

		void OnTriggerStay (Collider col)
		{
			PlayerObject p = PlayerObject.GetPlayerObjectFromCollider (col);
			if (p != null) {
				// The fan never pushes its own carrier.
				if (p == buff.playerObject) {
					return;
				}
				p.SetLastCollisionPlayer (buff.playerObject, 3);
				addForceByDistance (p.controller.myRigidbody);
			} else {
				_attachRigidbody = col.attachedRigidbody;
				if (_attachRigidbody != null) {
					addForceByDistance (_attachRigidbody);
				}
			}
		}

		void addForceByDistance (Rigidbody rig)
		{
			float distance = (rig.position - myTransform.position).magnitude;
			// Linear falloff clamped to 0..1: with maxForceDistance 10, a body 4 away gets 0.6 of
			// force, and one 12 away gets none.
			float fan = (maxForceDistance - distance) / maxForceDistance;
			fan = fan < 0 ? 0 : (fan > 1 ? 1 : fan);
			rig.AddForce (myTransform.forward * force * fan);
		}
	}
}
