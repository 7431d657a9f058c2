/*
 * Drives the camera rig in the mode stored by SetCameraActiveMode: orbiting a center point,
 * chasing the player from a fixed high angle, or moving close and looking at the player. Orbit and
 * close observation run in Update, while following runs in FixedUpdate alongside the rigidbody it
 * reads. In None mode the rig stays where it is. Shake jitters the separate mainCamera transform
 * and then returns it to local zero.
 */
using UnityEngine;
using DG.Tweening;

using Assets.Game.Scripts.Common;
using Assets.Game.Scripts.Player.Person;
using Assets.Scripts.Debuger;

namespace Assets.Game.Scripts.Map {
    /// <summary>
    /// 摄像机管理器(单例模式)
    /// </summary>
    [AddComponentMenu("Game/Map/CameraManager")]
    public class CameraManager : MonoBehaviour {
        /// <summary>
        /// 镜头平滑度
        /// </summary>
        public const float smooth = 5f;

        /// <summary>
        /// 摄像机偏移位置 
        /// </summary>
        public readonly Vector3 offsetPosition = new Vector3(0, 25, -15);
        /// <summary>
        /// 最近观察偏移的位置
        /// </summary>
        public readonly Vector3 closeObservationOffsetPosition = new Vector3(0, 10, -6);
        /// <summary>
        /// 观察角度
        /// </summary>
        public readonly Vector3 fixedAngle = new Vector3(60, 0, 0);


        GameObject _myGameObject;
        /// <summary>
        /// 游戏物体
        /// </summary>
        public GameObject myGameObject {
            get { return _myGameObject; }
        }

        Transform _myTransform;
        /// <summary>
        /// 变换组件
        /// </summary>
        public Transform myTransform {
            get { return _myTransform; }
        }

        /// <summary>
        /// 主摄像机
        /// </summary>
        public Transform mainCamera;

        /// <summary>
        /// 玩家
        /// </summary>
        [HideInInspector]
        public Person player;

        /// <summary>
        /// 模式
        /// </summary>
        [HideInInspector]
        public CameraActiveMode mode;

        /// <summary>
        /// 中心点
        /// </summary>
        public Vector3 center;

        /// <summary>
        /// 旋转速度
        /// </summary>
        public float rotateSpeed;

        /// <summary>
        /// 镜头跟随高度限制
        /// </summary>
        public float cameraFollowHeightLimited;

        /// <summary>
        /// Rotation built once from fixedAngle (60° pitch) that follow mode eases toward.
        /// </summary>
        Quaternion _fixedrotation;//固定的角度

        /// <summary>
        /// Scratch values reused each frame by the follow and close-observation modes.
        /// </summary>
        Vector3 _targetPosition;
        float _t;

        void Awake() {
            _myGameObject = gameObject;
            _myTransform = GetComponent<Transform>();
            _fixedrotation = Quaternion.Euler(fixedAngle);
        }

        // Update is called once per frame
        void Update() {
            //执行模式
            switch (mode) {
                case CameraActiveMode.RotateAround:
                    rotateAround();
                    break;
                case CameraActiveMode.CloseObservation:
                    closeObservation();
                    break;
            }
        }

        void FixedUpdate() {
            switch (mode) {
                case CameraActiveMode.FollowPlayer:
                    followPlayer();
                    break;
            }
        }

        /// <summary>
        /// 绕轴旋转
        /// </summary>
        void rotateAround() {
            //以世界中心点作为中心点，Vector3.up作为轴心，旋转
            myTransform.RotateAround(center, Vector3.up, rotateSpeed * Time.deltaTime);
        }

        /// <summary>
        /// 跟随玩家(没有按下输入跟随)
        /// </summary>
        void followPlayer() {
            // While the player object is inactive the camera holds its last spot instead of
            // tracking it.
            if (player != null && player.controller.myGameObject.activeSelf) {
                _targetPosition = player.controller.myRigidbody.position + offsetPosition;
                // Clamps only the height; e.g. a player falling to y = -30 gives target y = -5,
                // which is raised to cameraFollowHeightLimited, so the camera stops sinking with
                // the player.
                if (_targetPosition.y < cameraFollowHeightLimited) {
                    _targetPosition.y = cameraFollowHeightLimited;
                }
                // Fraction of the gap closed this step: with smooth 5 and a 0.02 s fixed step, t =
                // 0.1, so the camera covers 10% of the remaining distance each step, easing out as
                // it nears the target.
                _t = Time.deltaTime * smooth;
                myTransform.position = Vector3.Lerp(myTransform.position, _targetPosition, _t);
                myTransform.rotation = Quaternion.Lerp(myTransform.rotation, _fixedrotation, _t);
            }
        }

        /// <summary>
        /// 近距离观察
        /// </summary>
        void closeObservation() {
            if (player != null) {
                _targetPosition = player.controller.myTransform.position + closeObservationOffsetPosition;
                // Unscaled time keeps the zoom moving when Time.timeScale is lowered or zero.
                _t = Time.unscaledDeltaTime * smooth;
                myTransform.position = Vector3.Lerp(myTransform.position, _targetPosition, _t);
                // Aims from the camera's current, still-moving position, so rotation and position
                // settle together.
                myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.LookRotation(player.controller.myTransform.position - myTransform.position), _t);
            }
        }

        /// <summary>
        /// 设置镜头活动方式
        /// </summary>
        /// <param name="mode"></param>
        public void SetCameraActiveMode(CameraActiveMode mode) {
            // Only stores the mode, with no per-mode setup, so the new behaviour starts on the
            // next Update or FixedUpdate.
            this.mode = mode;
            switch (mode) {
                case CameraActiveMode.None:
                    break;
                case CameraActiveMode.RotateAround:
                    break;
                case CameraActiveMode.FollowPlayer:
                    break;
                case CameraActiveMode.CloseObservation:
                    break;
            }
        }

        /// <summary>
        /// 抖动摄像机
        /// </summary>
        /// <param name="duration"></param>
        public void Shake(float duration = 0.6f) {
            // A running shake is neither restarted nor extended, so calls made during it are
            // dropped.
            if (!DOTween.IsTweening(mainCamera)) {
                mainCamera.DOShakePosition(duration: duration, strength: 1, vibrato: 10, randomness: 90, snapping: false, fadeOut: true)
                    .OnComplete(() => {
                        // Returns the camera to local zero afterward so no shake offset is left
                        // behind.
                        mainCamera.localPosition = Vector3.zero;
                    });
            }
        }
    }
}
