using System;
using System.Collections.Generic;
using UnityEngine;
using ELROREL.Core.Manager;

namespace ELROREL.Core.UI
{
    /// <summary>
    /// 切换场景幕布: 图片 spr_Curtain
    /// Play(0) covers the screen and then calls back; Play(1) reveals it and then calls back.
    /// Plays called while one runs wait their turn. The curtain runs on unscaled time.
    /// </summary>
    public class UISwitchScene : MonoBehaviour
    {
        public const int COVER = 0;             // 遮住
        public const int REVEAL = 1;            // 打开
        public const float DURATION = 0.3f;     // 过渡时间(秒)

        private class Step
        {
            public int dir;
            public Action onDone;
        }

        private UISprite _spr_Curtain;          // 幕布
        private float _alpha;                   // 当前遮挡程度 0~1
        private Queue<Step> _steps = new Queue<Step>();

        /// <summary>
        /// 是否正在播放
        /// </summary>
        public bool isPlaying
        {
            get { return _steps.Count > 0; }
        }

        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="parent">UI根节点</param>
        public static UISwitchScene Create(Transform parent)
        {
            GameObject go = UIManager.CreateChild(parent, "UISwitchScene");
            UISwitchScene curtain = go.AddComponent<UISwitchScene>();
            GameObject spr = UIManager.CreateChild(go.transform, "spr_Curtain");
            curtain._spr_Curtain = spr.AddComponent<UISprite>();
            curtain._alpha = 0f;
            curtain.apply();
            return curtain;
        }

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="dir">0 遮住, 1 打开</param>
        public void Play(int dir)
        {
            Play(dir, null);
        }

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="dir">0 遮住, 1 打开</param>
        /// <param name="onDone">完成回调</param>
        public void Play(int dir, Action onDone)
        {
            Step step = new Step();
            step.dir = dir;
            step.onDone = onDone;
            _steps.Enqueue(step);
            transform.SetAsLastSibling();
        }

        void Update()
        {
            if (_steps.Count == 0)
                return;
            Step step = _steps.Peek();
            float target = step.dir == COVER ? 1f : 0f;
            float delta = Time.unscaledDeltaTime / DURATION;
            if (_alpha < target)
                _alpha = Mathf.Min(_alpha + delta, target);
            else if (_alpha > target)
                _alpha = Mathf.Max(_alpha - delta, target);
            apply();
            if (_alpha == target)
            {
                _steps.Dequeue();
                if (step.onDone != null)
                    step.onDone();
            }
        }

        private void apply()
        {
            _spr_Curtain.alpha = _alpha;
            bool show = _alpha > 0f;
            if (_spr_Curtain.gameObject.activeSelf != show)
                _spr_Curtain.gameObject.SetActive(show);
        }
    }
}
