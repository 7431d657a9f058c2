/*
 * Keeps a static playing flag and the last-woken instance. While playing, it ticks every LoopAudio
 * each frame so each one replays its clip after a random pause. Play restarts all timers; Stop
 * silences every source and halts ticking. Both static calls do nothing until an instance has
 * woken.
 */
using UnityEngine;
using Assets.Scripts.Debuger;

namespace Assets.Game.Scripts.Map {
    /// <summary>
    /// 循环音频管理器(无法暂停声音，只能播放和停止)
    /// </summary>
    [AddComponentMenu("Game/Map/LoopAudioManager")]
    public class LoopAudioManager : MonoBehaviour {
        static LoopAudioManager _Instance;
        static bool _IsPlaying;
        /// <summary>
        /// 正在播放
        /// </summary>
        public static bool IsPlaying {
            get { return _IsPlaying; }
        }

        /// <summary>
        /// 循环音频
        /// </summary>
        public LoopAudio[] loopAudios;

        void Awake() {
            _Instance = this;
            // Playback starts as soon as the instance wakes, with no separate call needed.
            Play();
        }

        // Update is called once per frame
        void Update() {
            if (_IsPlaying && loopAudios != null) {
                for (int i = 0; i < loopAudios.Length; i++) {
                    loopAudios[i].Tick(Time.deltaTime);
                }
            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        public static void Play() {
            if (_Instance == null) {
                return;
            }
            _IsPlaying = true;
            if (_Instance.loopAudios != null) {
                for (int i = 0; i < _Instance.loopAudios.Length; i++) {
                    _Instance.loopAudios[i].ResetTimer();
                }
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public static void Stop() {
            if (_Instance == null) {
                return;
            }
            _IsPlaying = false;
            if (_Instance.loopAudios != null) {
                for (int i = 0; i < _Instance.loopAudios.Length; i++) {
                    _Instance.loopAudios[i].audioSource.Stop();
                }
            }
        }
    }
}
