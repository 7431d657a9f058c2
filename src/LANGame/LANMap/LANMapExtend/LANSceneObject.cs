/*
 * Lets a networked physics prop be removed in two ways. Entering a trigger tagged Boundary plays
 * an optional effect and sound. A hard enough collision spawns the shard effect and plays an
 * optional sound. The effects run on every instance that gets the callback, but only an active
 * server calls NetworkServer.Destroy, which removes the object for connected clients as well.
 */
using Assets.Game.Scripts.Effect;
using UnityEngine;
using UnityEngine.Networking;
using ELROREL.Core;
using ELROREL.Core.Extend;

namespace Assets.Game.Scripts.LANGame.LANMap.LANMapExtend
{
	/// <summary>
	/// 地图物体
	/// </summary>
	[AddComponentMenu("Game/LANGame/LANMap/LANMapExtend/LANSceneObject")]
	[RequireComponent(typeof(NetworkTransform))]
	[RequireComponent(typeof(Rigidbody))]
	public class LANSceneObject : MonoBehaviour
	{
		/// <summary>
		/// 实际物理表现
		/// </summary>
		private Rigidbody _myRigidbody;
		public Rigidbody myRigidbody { 
			get {
				return _myRigidbody;
			}
		}

		/// <summary>
		/// 碎片破碎撞击力度
		/// </summary>
		public float brokenForce = 0;
		/// <summary>
		/// 被撞碎时掉落的碎片颜色
		/// </summary>
		public Color blockColor;
		/// <summary>
		/// 被撞碎时掉落的碎片速度
		/// </summary>
		public float blockSpeed;
		/// <summary>
		/// 被撞碎时掉落的碎片大小
		/// </summary>
		public float blockSize;
		/// <summary>
		/// 被撞碎时掉落的碎片数量
		/// </summary>
		public int blockCount;

		/// <summary>
		/// 撞碎时的声音
		/// </summary>
		public AudioClip soundBroken;
		/// <summary>
		/// 掉落碰撞到墙体时的碰撞声
		/// </summary>
		public AudioClip soundDropCollision;
		/// <summary>
		/// 掉落碰撞到墙体时的碰撞特效
		/// </summary>
		public GameObject effectDropCollision;

		/// <summary>
		/// 中心物理偏移
		/// </summary>
		public Vector3 centerOfMass = new Vector3(0, 0, 0);

		void Awake(){
			_myRigidbody = GetComponent<Rigidbody> ();
			// This sets the physics center from the inspector value instead of the one Unity
			// computes, before the body is simulated.
			_myRigidbody.centerOfMass = centerOfMass;
		}

		void OnTriggerEnter(Collider col){
			if (col.CompareTag ("Boundary")) {
				if (effectDropCollision != null) {
					Instantiate (effectDropCollision, myRigidbody.position, Quaternion.identity);
				}
				if (soundDropCollision != null) {
					gbb.GetSoundManager.PlayEF (soundDropCollision, gbb.GetRandomPitch(0.2f), 1f);
				}

				// Clients skip this step. They lose the object only when the server destroys it.
				if (NetworkServer.active) {
					NetworkServer.Destroy (this.gameObject);
				}
			}
		}

		void OnCollisionEnter(Collision col){
			// A brokenForce of zero or less means the object never breaks on impact.
			if (brokenForce > 0) {
				// This compares the squared relative speed, so brokenForce is in squared units. A
				// value of 25 breaks on impacts faster than 5 units per second.
				if (col.relativeVelocity.sqrMagnitude > brokenForce) {
					GameObject brokenObject = Instantiate<GameObject>(GlobalRes.Instance.Effect_Broken, myRigidbody.position, Quaternion.identity);
					Broken broken = brokenObject.GetComponent<Broken> ();
					// The shards take their color, size and count from this object's inspector
					// fields.
					broken.Play (blockColor, blockSize, blockCount);
					if (soundBroken != null) {
						gbb.GetSoundManager.PlayEF (soundBroken, gbb.GetRandomPitch (0.2f), 1f);
					}
					
					if (NetworkServer.active) {
						NetworkServer.Destroy (this.gameObject);
					}
				}
			}
		}
	}
}
