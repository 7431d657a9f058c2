using System;
using UnityEngine;
using Assets.Scripts.Debuger;

namespace Assets.Game.Scripts.Map {
    /// <summary>
    /// 循环音频
    /// </summary>
    [Serializable]
    public class LoopAudio {
        /// <summary>
        /// 最小time
        /// </summary>
        public float minInterval;
        /// <summary>
        /// 最大time
        /// </summary>
        public float maxInterval = 1f;

        /// <summary>
        /// 音频源
        /// </summary>
        public AudioSource audioSource;

        float _timer;//计时器
        float _interval;//循环间隔时间

        /// <summary>
        /// 重置计时器
        /// </summary>
        public void ResetTimer() {
            _timer = 0;
            // Random.Range with floats includes both ends, so the wait lies between minInterval
            // and maxInterval seconds.
            _interval = UnityEngine.Random.Range(minInterval, maxInterval);
        }

        /// <summary>
        /// 计时播放
        /// </summary>
        /// <param name="deltaTime"></param>
        public void Tick(float deltaTime) {
            // Counting only runs while the source is silent, so the wait begins after a clip ends,
            // not from when it started.
            if (!audioSource.isPlaying) {
                // With a wait of zero or below, the clip plays again on the frame after it stops.
                if (_timer >= _interval) {
                    ResetTimer();
                    audioSource.Play();
                }
                else {
                    _timer += deltaTime;
                }
            }
        }
    }
}
