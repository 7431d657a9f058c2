/*
 * Drops bombs at random player spawn positions picked by the game mode, waiting a freshly drawn
 * interval between brushMinTime and brushMaxTime before each one. The countdown is frozen while no
 * game mode exists, the game is paused or the flow is not RunGame, so time outside play does not
 * count.
 */
using System;
using UnityEngine;
using Assets.Game.Scripts.Demo;
using Assets.Game.Scripts.GameMode;

namespace Assets.Game.Scripts.Map.BombObject {
    /// <summary>
    /// 炸弹管理器
    /// </summary>
    [AddComponentMenu("Game/Map/BombObject/BombManager")]
    public class BombManager : MonoBehaviour {
        /// <summary>
        /// 炸弹
        /// </summary>
        public GameObject bomb;

        /// <summary>
        /// 生成最小时间
        /// </summary>
        public float brushMinTime;
        /// <summary>
        /// 生成最大时间
        /// </summary>
        public float brushMaxTime;

        float _timer;//计时器
        float _interval;//判断释放的时间

        void Awake() {
            resetTimer();
        }

        // Update is called once per frame
        void Update() {
            //如果没有进入游戏模式则返回
            if (BaseGameMode.Instance == null || 
                BaseGameMode.Instance.isPause ||
                BaseGameMode.Instance.flow != GameFlow.RunGame) {
                return;
            }
            //时间到了则创造一颗炸弹
            if (_timer >= _interval) {
                // The interval is redrawn before each spawn; e.g. with a 5 to 10 s range every gap
                // is picked anew.
                resetTimer();
                Vector3 _position = BaseGameMode.Instance.GetRandomBrushPlayerPosition();
                Instantiate(bomb, _position, Quaternion.identity);
            }
            else {
                _timer += Time.deltaTime;
            }
        }

        void resetTimer() {
            _timer = 0;
            _interval = UnityEngine.Random.Range(brushMinTime, brushMaxTime);
        }
    }
}
