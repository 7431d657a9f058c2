/*
 * Shows the localized name of the selected game mode in a title panel, then plays its tween. When
 * the tween finishes, the panel closes itself, clears its UI buffer and runs the callback passed
 * to Play.
 */
using UnityEngine;
using System;

using Assets.Game.Scripts;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.GameMode;
using ELROREL.Core;

namespace Assets.Game.Scripts.UI
{
    /// <summary>
    /// 游戏标题
    /// </summary>
    [AddComponentMenu("Game/UI/UITitle")]
    public class UITitle : UIBase
    {

        public UIPlayTween          tween;          // 动画组件
        public UILabel              lab_Title;      // 标题文字
        public Action               callback;       // 回调

        public override void Init()
        {
            tween.resetOnPlay = true;
            tween.onFinished.Add(new EventDelegate(onUIPlayTweenFinished));
        }

        public override void Reset()
        {
            
        }

        public override void Dispose()
        {
            tween.onFinished.Clear();
        }

        /// <summary>
        /// 获取游戏模式名称
        /// </summary>
        /// <returns></returns>
        string getGameModeName()
        {
            string result = string.Empty;
            // Any mode not listed falls to the NONE key.
            switch (BaseGameMode.SelectGameModeType)
            {
                case GameModeType.EndlessMode:
                    result = "ENDLESS MODE";
                    break;
                case GameModeType.DestroyMode:
                    result = "DESTROY MODE";
                    break;
                case GameModeType.CollectionMode:
                    result = "COLLECTION MODE";
                    break;
                case GameModeType.OccupyMode:
                    result = "OCCUPY MODE";
                    break;
                default:
                    result = "NONE";
                    break;
            }

            // The English strings are language lookup keys, not the shown text.
            return LanguageHelper.Instance.GetString(result);
        }

        public void Play(Action callback)
        {
            lab_Title.text = getGameModeName();
            this.callback = callback;
            tween.Play(true);
        }

        void onUIPlayTweenFinished()
        {
            /// 关闭UI界面
            gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
            // Runs after the panel is closed, and the callback is not cleared afterwards.
            if (callback != null) callback();
        }
    }
}
