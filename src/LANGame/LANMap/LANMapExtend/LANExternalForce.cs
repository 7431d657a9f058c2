using Assets.Game.Scripts.LANGame.LANPlayer;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Game.Scripts.LANGame.LANMap.LANMapExtend
{
	/// <summary>
	/// 外界力
	/// </summary>
	[AddComponentMenu("Game/LANGame/LANMap/LANMapExtend/LANExternalForce")]
	public class LANExternalForce : NetworkBehaviour
	{
		public bool isConstant = true;

		public Vector3 force = new Vector3(0, 0, 0);

		/// <summary>
		/// Server only, so the force is applied once by the authoritative simulation rather than by
		/// every client.
		/// </summary>
		[ServerCallback]
		void OnTriggerEnter(Collider col){
			// [ServerCallback] has no effect without the networking code generator, so the server check
			// it stands for is written out here.
			if (!NetworkServer.active) {
				return;
			}
			// With isConstant false the push happens once on entry; otherwise it repeats every
			// physics step while overlapping.
			if (!isConstant) {
				addForce (col);
			}
		}

		[ServerCallback]
		void OnTriggerStay(Collider col){
			if (!NetworkServer.active) {
				return;
			}
			if (isConstant) {
				addForce (col);
			}
		}

		private void addForce(Collider col){
			Rigidbody rigidbody = col.attachedRigidbody;
			// Colliders without a rigidbody, such as static scenery, are ignored.
			if (rigidbody == null) {
				return;
			}
			rigidbody.AddForce (force);
		}
	}
}
