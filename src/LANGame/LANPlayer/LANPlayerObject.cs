/*
 * A LAN player car. On every client each car adds itself to LANGameManager.players and to the game
 * UI. Only the local owner turns its key flags into forces, remembers who last hit it, and on a
 * fall reports that car's net id to the server, which scores the hitter. After RESPAWN_TIME
 * seconds dead, the owner puts its rigidbody back where it stood when it started. The active flag,
 * cleared at game end, stops both driving and scoring.
 */
using Assets.Game.Scripts.LANGame.LANMap;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.UI;
using UnityEngine;
using UnityEngine.Networking;
using ELROREL.Core;

namespace Assets.Game.Scripts.LANGame.LANPlayer
{
	/// <summary>
	/// 局域网玩家物体（prefab_LAN的根上）：本地玩家按键驾驶，位置由NetworkTransform同步给其他玩家
	/// </summary>
	[AddComponentMenu("Game/LANGame/LANPlayer/LANPlayerObject")]
	[RequireComponent(typeof(NetworkTransform))]
	public class LANPlayerObject : NetworkBehaviour
	{
		public const float FORWARD_FORCE = 60f;//前进的力
		public const float BACKWARD_FORCE = -30f;//后退的力
		public const float STEERING_FORCE = 80f;//转向的力
		/// <summary>
		/// Compared with squared speeds, so it caps speed at 10 units per second. It is also the
		/// collision strength that shakes the camera.
		/// </summary>
		public const float MAX_SQR_VELOCITY = 100f;//速度平方上限
		public const float MAX_STEERING_VELOCITY = 3f;//转向速度上限
		public const float RESPAWN_TIME = 3f;//死亡后重生的时间
		public const float LAST_COLLISION_DURATION = 3f;//记住最后撞击者的时间

		/// <summary>
		/// 昵称
		/// </summary>
		[SyncVar]
		public string nickname;
		/// <summary>
		/// 是否参与游戏（游戏结束时为false）
		/// </summary>
		[SyncVar]
		public bool active;
		/// <summary>
		/// 分数：把别人撞出地图的次数
		/// </summary>
		[SyncVar]
		public int score;

		[HideInInspector]
		public bool keyLeft, keyRight, keyUp, keyDown;

		private Controller _controller;
		private bool _isOnTheGround;
		private bool _isDead;
		private float _respawnTimer;
		private Vector3 _spawnPosition;
		private Quaternion _spawnRotation;
		private LANPlayerObject _lastCollisionPlayer;
		private float _lastCollisionTimer;

		public Controller controller {
			get {
				if (_controller == null) {
					_controller = GetComponent<Controller> ();
				}
				return _controller;
			}
		}

		public bool isOnTheGround {
			get {
				return _isOnTheGround;
			}
		}

		public override void OnStartClient()
		{
			LANGameManager.players.Add (this);
			UILANGame.CreateUILANPlayer (this);
		}

		public override void OnStartLocalPlayer()
		{
			// Where the car stands when the local player starts becomes its respawn point.
			_spawnPosition = controller.myRigidbody.position;
			_spawnRotation = controller.myRigidbody.rotation;
			UILANGame.SetPlayerObject (this);
			if (LANMapManager.Instance != null) {
				LANMapManager.Instance.lanMainCamera.player = this;
			}
		}

		void OnDestroy()
		{
			LANGameManager.players.Remove (this);
		}

		/// <summary>
		/// Only the owner drives, dies and respawns its car; the other peers follow its NetworkTransform.
		/// </summary>
		void FixedUpdate()
		{
			if (!isLocalPlayer) {
				return;
			}
			if (_lastCollisionPlayer != null) {
				// The memory of the last hitter runs out after LAST_COLLISION_DURATION, and a fall
				// after that scores for nobody.
				_lastCollisionTimer -= Time.deltaTime;
				if (_lastCollisionTimer <= 0) {
					_lastCollisionPlayer = null;
				}
			}
			if (_isDead) {
				_respawnTimer += Time.deltaTime;
				if (_respawnTimer >= RESPAWN_TIME) {
					respawn ();
				}
			} else if (active && _isOnTheGround) {
				drive ();
			}
		}

		void OnCollisionEnter(Collision col)
		{
			if (!isLocalPlayer) {
				return;
			}
			// Only a collider tagged Player whose rigidbody carries a LANPlayerObject counts as a
			// hit by another car.
			LANPlayerObject other = col.collider.CompareTag ("Player") && col.collider.attachedRigidbody != null ? col.collider.attachedRigidbody.GetComponent<LANPlayerObject> () : null;
			if (other != null && other != this) {
				_lastCollisionPlayer = other;
				_lastCollisionTimer = LAST_COLLISION_DURATION;
			}
			// A relative speed of at least 10 (100 squared) shakes the camera.
			if (col.relativeVelocity.sqrMagnitude >= MAX_SQR_VELOCITY && LANMapManager.Instance != null) {
				LANMapManager.Instance.lanMainCamera.Shake ();
			}
		}

		private void drive()
		{
			// Up wins over down and left over right when both keys are held.
			float forward = keyUp ? FORWARD_FORCE : (keyDown ? BACKWARD_FORCE : 0f);
			float steering = keyLeft ? -STEERING_FORCE : (keyRight ? STEERING_FORCE : 0f);
			Rigidbody rb = controller.myRigidbody;
			// Once speed reaches the cap, force is skipped rather than clamped; reversing also
			// counts toward the cap.
			if (forward != 0f && rb.velocity.sqrMagnitude < MAX_SQR_VELOCITY) {
				rb.AddRelativeForce (Vector3.forward * forward);
			}
			if (steering != 0f && Mathf.Abs (rb.angularVelocity.y) < MAX_STEERING_VELOCITY) {
				rb.AddRelativeTorque (Vector3.up * steering);
			}
		}

		private void respawn()
		{
			_isDead = false;
			// Grounding is cleared, so the car cannot drive again until the ground is reported.
			_isOnTheGround = false;
			_lastCollisionPlayer = null;
			Rigidbody rb = controller.myRigidbody;
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			rb.position = _spawnPosition;
			rb.rotation = _spawnRotation;
		}

		public void SetIsOnTheGround(bool state)
		{
			_isOnTheGround = state;
		}

		/// <summary>
		/// 落地特效：只有重重落下（下落速度超过4）时才播放，与单机模式相同
		/// </summary>
		public void BuildHitGroundEffect()
		{
			// Negative y means falling. For example, a y velocity of -5 plays the effect and
			// sound, while -3 does not.
			if (controller.myRigidbody.velocity.y < -4f) {
				Instantiate (GlobalRes.Instance.Effect_HitGround, controller.myRigidbody.position, Quaternion.identity);
				gbb.GetSoundManager.PlayEF (GlobalRes.Instance.Sound_HitGround, gbb.GetRandomPitch (), 1f);
			}
		}

		/// <summary>
		/// 掉出地图。LANTriggerPoint reports it on every peer; only the owner acts, so a fall counts
		/// once: the last car that hit this one (within 3 seconds) scores a point.
		/// </summary>
		public void Died()
		{
			// The _isDead check stops a second report of the same fall before the car respawns.
			if (!isLocalPlayer || !active || _isDead) {
				return;
			}
			_isDead = true;
			_respawnTimer = 0;
			// Sends 0 when no hitter is remembered.
			CallCmd_Died (_lastCollisionPlayer != null ? _lastCollisionPlayer.netId.Value : 0);
		}

		[Command]
		public void Cmd_Died(uint killerNetID)
		{
			GameObject killer = NetworkServer.FindLocalObject (new NetworkInstanceId (killerNetID));
			LANPlayerObject player = killer == null ? null : killer.GetComponent<LANPlayerObject> ();
			// The killer must be another car that is still active, so a car never scores for its
			// own fall.
			if (player != null && player != this && player.active) {
				player.score++;
			}
		}

		public void CallCmd_Died(uint killerNetID)
		{
			SendCommandInternal ("Cmd_Died", killerNetID);
		}

		/// <summary>
		/// 按分数从高到低排序
		/// </summary>
		public static int CompareScore(LANPlayerObject a, LANPlayerObject b)
		{
			// The arguments are swapped so that the higher score sorts first; for example, 5 comes
			// before 2.
			return b.score.CompareTo (a.score);
		}
	}
}
