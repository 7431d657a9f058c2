using System.Collections.Generic;
using UnityEngine;

namespace ELROREL.Core.Sound
{
    /// <summary>
    /// 声音管理器
    /// Sound effects play on AudioSources of the manager object, reused once they have stopped.
    /// The global on/off setting is AudioListener.volume, which the settings screen and the map
    /// set from the save, so effects need no check of their own.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        private List<AudioSource> _efSources = new List<AudioSource>();    // 音效播放源

        /// <summary>
        /// 播放音效
        /// </summary>
        /// <param name="clip">音效</param>
        /// <param name="pitch">音调</param>
        /// <param name="volume">音量</param>
        public void PlayEF(AudioClip clip, float pitch = 1, float volume = 1)
        {
            if (clip == null)
                return;
            AudioSource source = getIdleSource();
            source.clip = clip;
            source.pitch = pitch;
            source.volume = volume;
            source.Play();
        }

        /// <summary>
        /// 停止所有音效
        /// </summary>
        public void StopEF()
        {
            for (int i = 0; i < _efSources.Count; i++)
            {
                if (_efSources[i] != null)
                    _efSources[i].Stop();
            }
        }

        /// <summary>
        /// 停止并清除所有音效
        /// </summary>
        public void ClearEF()
        {
            for (int i = 0; i < _efSources.Count; i++)
            {
                if (_efSources[i] != null)
                {
                    _efSources[i].Stop();
                    _efSources[i].clip = null;
                }
            }
        }

        /// <summary>
        /// 获取空闲的播放源, 没有则新建
        /// </summary>
        private AudioSource getIdleSource()
        {
            for (int i = _efSources.Count - 1; i >= 0; i--)
            {
                if (_efSources[i] == null)
                    _efSources.RemoveAt(i);
                else if (!_efSources[i].isPlaying)
                    return _efSources[i];
            }
            AudioSource source = gameObject.AddComponent<AudioSource>();
            _efSources.Add(source);
            return source;
        }
    }
}
