/*
 * Moves this transform toward a point 25 units above and 15 units behind the target, tilted 60
 * degrees down, smoothing position and rotation on each physics step. It keeps the camera at or
 * above a height floor. SetTarget snaps straight to that pose so the smoothing starts from the
 * right place. Shake jitters a separate main camera transform.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game
{
    /// <summary>
    /// TNetCameraManager是针对TNet专门写的相机脚本
    /// </summary>
    [AddComponentMenu("Game/TNetGame/Game/TNetCameraManager")]
    public class TNetCameraManager : ExtensionMonoBehaviour
    {
        public const float SMOOTH = 5;

        /// <summary>
        /// 相机偏移位置
        /// </summary>
        public readonly Vector3 OffsetPosition = new Vector3(0, 25, -15);

        /// <summary>
        /// 相机角度
        /// </summary>
        public readonly Vector3 FixedAngle = new Vector3(60, 0, 0);

        /// <summary>
        /// 主相机
        /// </summary>
        public Transform mainCamera;

        /// <summary>
        /// 跟随的目标的Y轴最大限制
        /// </summary>
        public float cameraFollowHeightLimited = 0;

        /// <summary>
        /// 目标的位移
        /// </summary>
        [HideInInspector]
        public Transform target;

        private Quaternion _fixedQuaternion;
        private Vector3 _targetPosition;
        private float _delta;

        protected void Awake()
        {
            // Cached once and reused by both followTarget and SetTarget, so it must be ready
            // before either runs.
            _fixedQuaternion = Quaternion.Euler(FixedAngle);
        }

        protected void FixedUpdate()
        {
            followTarget();
        }

        /// <summary>
        /// 相机跟随目标
        /// </summary>
        private void followTarget()
        {
            // Runs from FixedUpdate, where Time.deltaTime is the fixed step. At 0.02 s the factor
            // is 0.1, so each step closes 10% of the remaining gap to the goal pose.
            if (target != null)
            {
                //计算目标的位置
                _targetPosition = target.position + OffsetPosition;
                //跟随的目标的Y轴最大限制
                if (_targetPosition.y < cameraFollowHeightLimited)
                {
                    // With the default floor of 0, a target at y = -30 gives -5 here, which is
                    // raised to 0, so the camera does not follow it down.
                    _targetPosition.y = cameraFollowHeightLimited;
                }
                //每帧的位置差
                _delta = Time.deltaTime * SMOOTH;

                //插值计算相机位置
                myTransform.position = Vector3.Lerp(myTransform.position, _targetPosition, _delta);
                myTransform.rotation = Quaternion.Lerp(myTransform.rotation, _fixedQuaternion, _delta);
            }
        }

        /// <summary>
        /// 设置目标
        /// </summary>
        public void SetTarget(Transform target)
        {
            this.target = target;
            if (target != null)
            {
                //计算目标的位置
                _targetPosition = target.position + OffsetPosition;
                //跟随的目标的Y轴最大限制
                if (_targetPosition.y < cameraFollowHeightLimited)
                {
                    _targetPosition.y = cameraFollowHeightLimited;
                }
                //设置位置
                myTransform.position = _targetPosition;
                myTransform.rotation = _fixedQuaternion;
            }
        }

        public void Shake(float duration = 0.6f)
        {
            if (!DOTween.IsTweening(mainCamera))
            {
                // Shakes with strength 1 and vibrato 10 over the given duration, and a call made
                // while a tween is running is ignored. The completion callback returns the main
                // camera to local zero, so it is meant to rest at its parent's origin.
                mainCamera.DOShakePosition(duration, 1, 10 , 90, false).OnComplete(() => { mainCamera.localPosition = Vector3.zero; });
            }
        }
    }
}
