/*
 * Moves this rig toward a fixed offset above and behind the assigned player on each physics step,
 * and eases its rotation toward a fixed downward tilt. It can also shake a separate camera
 * transform. Awake caches the transform and builds that rotation, and player is set by other code.
 * While player is null, the rig does not move.
 */
using UnityEngine;
using ELROREL.Core;
using DG.Tweening;
using Assets.Game.Scripts.LANGame.LANPlayer;

namespace Assets.Game.Scripts.LANGame.LANMap
{
	/// <summary>
	/// 多人模式主摄像跟随机
	/// </summary>
	[AddComponentMenu("Game/LANGame/LANMap/LANMainCamera")]
	public class LANMainCamera : MonoBehaviour
	{
		public const float smooth = 5f;

		public readonly Vector3 offsetPosition = new Vector3(0f, 25f, -15f);
		public readonly Vector3 fixedAngle = new Vector3 (60, 0, 0);
		public readonly Vector3 closeObservationOffsetPosition = new Vector3 (0, 10, -6);

		/// <summary>
		/// 游戏物体
		/// </summary>
		private GameObject _myGameObject;
		public GameObject myGameObject { 
			get {
				return _myGameObject;
			}
		}

		/// <summary>
		/// 实际物理表现
		/// </summary>
		private Transform _myTransform;
		public Transform myTransform { 
			get {
				return _myTransform;
			}
		}

		/// <summary>
		/// 摄像机实际Transform
		/// </summary>
		public Transform mainCamera;
		/// <summary>
		/// 摄像机跟随位置高度最低限制
		/// </summary>
		public float cameraFollowHeightLimited;
		/// <summary>
		/// 要跟随的目标
		/// </summary>
		[HideInInspector]
		public LANPlayerObject player;

		private Quaternion _fixedrotation;
		private Vector3 _targetPosition;
		private float _t;

		void Awake(){
			_myGameObject = gameObject;
			_myTransform = GetComponent<Transform> ();

			// The tilt never changes, so it is turned into a quaternion once here rather than on
			// every step.
			_fixedrotation = Quaternion.Euler(fixedAngle);
		}

		void FixedUpdate()
		{
			followPlayer();
		}

		private void followPlayer()
		{
			if (player != null) {
				_targetPosition = player.controller.myRigidbody.position + offsetPosition;
				// The height limit wins over the offset. For example, a car at y = -20 gives a
				// target y of 5, and with a limit of 8 the target y becomes 8.
				if (_targetPosition.y < cameraFollowHeightLimited) {
					_targetPosition.y = cameraFollowHeightLimited;
				}
				// FixedUpdate calls this, so Time.deltaTime is the fixed step. With a 0.02 s step,
				// _t is 0.1, and each step covers 10% of the remaining gap, an ease-out that
				// approaches the target without reaching it exactly.
				_t = Time.deltaTime * smooth;
				_myTransform.position = Vector3.Lerp (_myTransform.position, _targetPosition, _t);
				_myTransform.rotation = Quaternion.Lerp (_myTransform.rotation, _fixedrotation, _t);
			}
		}

		/// <summary>
		/// 抖动摄像机
		/// </summary>
		public void Shake(float duration = 0.6f){
			// A new shake starts only if no tween is running on mainCamera, so shakes do not
			// stack. When it ends, localPosition is put back at zero.
			if (!DOTween.IsTweening (mainCamera)) {
				mainCamera.DOShakePosition (duration).OnComplete(()=>{
					mainCamera.localPosition = Vector3.zero;
				});
			}
		}
	}
}
