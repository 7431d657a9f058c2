/*
 * Shows a localized time-over banner with a sound. When its tween finishes, it opens the result
 * screen with the game's names, scores and team data, closes itself, and sends the game back to
 * the room.
 */
using UnityEngine;
using ELROREL.Core;
using ELROREL.Core.UI;
using ELROREL.Core.Sound;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.TNetGame;
using Assets.Game.Scripts.TNetGame.Room;

namespace Assets.Game.Scripts.UI.TNetGame
{
    [AddComponentMenu("Game/UI/TNetGame/UITNetTimeOver")]
    public class UITNetTimeOver : UIBase
    {
        public UIPlayTween playTween;
        public UILabel lab_Tips;

        public AudioClip sound_TimeOver;


        // UI基类函数

        public override void Init()
        {
            // With resetOnPlay set, each Reset replays the tween from its start, so the finish
            // handler fires again.
            playTween.resetOnPlay = true;
            playTween.onFinished.Add(new EventDelegate(onPlayTweenFinishedHandle));
        }

        public override void Reset()
        {
            lab_Tips.text = LanguageHelper.Instance.GetString("TIME OVER!");

            playTween.Play(true);

            gbb.GetSoundManager.PlayEF(sound_TimeOver, 1f, 1f);
        }

        public override void Dispose()
        {
            playTween.onFinished.Clear();
        }


        private void onPlayTweenFinishedHandle()
        {
            // The result screen is filled from the game manager's static data before this UI
            // closes and before BackToRoom runs.
            gbb.GetUIManager.OpenUI<UITNetResult>("TNetGame/UITNetResult").Reset(
                TNetRoomManager.GameMode,
                TNetGameManager.Nicknames,
                TNetGameManager.Scores,
                TNetGameManager.SelfIndex,
                TNetGameManager.TeamRedScore,
                TNetGameManager.TeamBlueScore,
                TNetRoomPlayer.MyTeamColor
                );
            gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
            if (TNetGameManager.GetInstance() != null)
            {
                TNetGameManager.GetInstance().BackToRoom();
            }
        }
    }
}
