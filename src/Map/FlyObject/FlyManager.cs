/*
 * Spawns flying objects at randomly picked BrushPoints on a random timer and gives each a
 * reference to this manager. The spawned objects read worldCenter and sqrDestroyBoundary through
 * that reference to decide when to remove themselves, so the boundary is a squared distance. The
 * timer pauses with the game, but the game flow is not checked here.
 */
using System;
using UnityEngine;
using Assets.Game.Scripts.GameMode;

namespace Assets.Game.Scripts.Map.FlyObject {
    /// <summary>
    /// 飞翔物管理器
    /// </summary>
    [AddComponentMenu("Game/Map/FlyObject/FlyManager")]
    public class FlyManager : MonoBehaviour {
        /// <summary>
        /// 世界中心点
        /// </summary>
        public Vector3 worldCenter;
        /// <summary>
        /// 自动销毁边界
        /// </summary>
        public float sqrDestroyBoundary;

        /// <summary>
        /// 生成最小时间
        /// </summary>
        public float brushMinTime;
        /// <summary>
        /// 生成最大时间
        /// </summary>
        public float brushMaxTime;

        /// <summary>
        /// 飞翔物预置体
        /// </summary>
        public GameObject prefab_FlyObject;

        /// <summary>
        /// 生成点（应该放在GameMode里同意管理，这里先作个例子）
        /// </summary>
        public BrushPoint[] brushPoints;

        float _timer;//计时器
        float _interval;//时间间隔

        void Awake() {
            resetTimer();
        }

        void Update() {
            if (BaseGameMode.Instance.isPause) {
                return;
            }
            // brushPoints must not be empty: the integer Random.Range excludes its upper bound, so
            // an index from 0 to Length-1 is chosen.
            if (_timer >= _interval) {
                resetTimer();
                //随机生成点
                BrushPoint point = brushPoints[UnityEngine.Random.Range(0, brushPoints.Length)];
                //生成
                FlyObjectBase fo = Instantiate(prefab_FlyObject, point.position, Quaternion.Euler(point.eulerAngles))
                    .GetComponent<FlyObjectBase>();
                // Set right after Instantiate; a FlyStone without a manager destroys itself on its
                // next physics step.
                fo.flyManager = this;
            }
            else {
                _timer += Time.deltaTime;
            }
        }

        /// <summary>
        /// 重置计时器
        /// </summary>
        void resetTimer() {
            _timer = 0;
            _interval = UnityEngine.Random.Range(brushMinTime, brushMaxTime);
        }
    }
}
