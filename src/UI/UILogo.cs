/*
 * Shows the logo for lifeTime seconds and then starts loading the next scene through
 * BaseGameMode.LoadSceneBySelect(false). Init turns lifeTime into an absolute deadline, and Update
 * checks it each frame, calling the loader once.
 */
using Assets.Game.Scripts.GameMode;
using UnityEngine;
using ELROREL.Core;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.UI
{
    /// <summary>
    /// Logo界面
    /// </summary>
    [AddComponentMenu("Game/UI/UILogo")]
    public class UILogo : UIBase
    {
        public float lifeTime;       //生存时间

        private bool _isLoad;        //是否将要开始加载
        private float _timer;        //倒计时器

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            _isLoad = false;
            // Stored as an absolute time: lifeTime 2 with Init at Time.time 0.5 gives a deadline
            // of 2.5.
            _timer = lifeTime + Time.time;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {

        }

        /// <summary>
        /// 释放
        /// </summary>
        public override void Dispose()
        {

        }

        /// <summary>
        /// Update
        /// </summary>
        private void Update()
        {
            if (!_isLoad && _timer < Time.time)
            {
                // Set before loading so later frames, which still pass the time check, do not call
                // the loader again.
                _isLoad = true;
                BaseGameMode.LoadSceneBySelect(false);
            }
        }
    }
}
