/*
 * Shows the final LAN scoreboard from parallel arrays of nicknames and score strings, with an
 * arrow beside every row whose name matches the local player. Reset fills the rows and plays a
 * sound. The exit button stays hidden until Update has counted three seconds. Exiting stops the
 * host or client, loads the lobby scene and closes this screen.
 */
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.LANGame;
using Assets.Game.Scripts.Moudel;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using ELROREL.Core;
using static ELROREL.Core.gbb;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.UI
{
    /// <summary>
    /// LAN联机游戏结果界面
    /// </summary>
    [AddComponentMenu("Game/UI/UILANResult")]
    public class UILANResult : UIBase
    {
        /// <summary>
        /// Set in Init so DestroyUILANResult can close the screen from code that has no reference
        /// to it.
        /// </summary>
        private static UILANResult _Instance;

        public UILabel lab_HighScores;
        public GameObject[] gam_Arrows;
        public UILabel[] lab_Nicknames;
        public UILabel[] lab_Scores;
        public GameObject but_Exit;

        /// <summary>
        /// Seconds since Reset while the exit button is hidden.
        /// </summary>
        private float _showButtonTimer;

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            _Instance = this;
            UIEventListener.Get(but_Exit).onPress += onExitButtonPressHandler;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {

        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset(string[] nicknames, string[] scores, string selfNickname)
        {
            lab_HighScores.text = LanguageHelper.Instance.GetString("HighScores");
            but_Exit.SetActive(false);
            _showButtonTimer = 0;
            // Clears every row and arrow first, so rows past the current player count stay empty.
            for (int i = 0; i < lab_Nicknames.Length; i++)
            {
                gam_Arrows[i].SetActive(false);
                lab_Nicknames[i].text = string.Empty;
                lab_Scores[i].text = string.Empty;
            }
            // nicknames must be no longer than the label arrays, and scores must be at least as
            // long as nicknames.
            for (int i = 0; i < nicknames.Length; i++)
            {
                lab_Nicknames[i].text = nicknames[i];
                lab_Scores[i].text = scores[i];
                // Matching is by string, so every row whose name equals selfNickname gets an
                // arrow.
                if (selfNickname.Equals(nicknames[i]))
                {
                    gam_Arrows[i].SetActive(true);
                }
            }
            GetSoundManager.PlayEF(GlobalRes.Instance.Sound_NewBestScore, 1, 1);
        }

        /// <summary>
        /// 释放
        /// </summary>
        public override void Dispose()
        {
            UIEventListener.Get(but_Exit).onPress -= onExitButtonPressHandler;
        }

        /// <summary>
        /// Update
        /// </summary>
        private void Update()
        {
            // Counts only while the button is hidden; e.g. at 60 fps it appears after about 180
            // frames.
            if (!but_Exit.activeSelf)
            {
                if (_showButtonTimer >= 3)
                {
                    but_Exit.SetActive(true);
                }
                else
                {
                    _showButtonTimer += Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// 退出按钮按下
        /// </summary>
        private void onExitButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                LobbyMoudel.IsNeedLoadingPlayExit = false;
                LobbyMoudel.IsNeedRunUILogic = true;
                // NetworkServer.active identifies the host, as on the game screen.
                if (NetworkServer.active)
                {
                    LANNetwork.Instance.StopHost();
                }
                else
                {
                    LANNetwork.Instance.StopClient();
                }
                SceneManager.LoadScene("lobby");
                GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
            }
        }

        /// <summary>
        /// 销毁UI
        /// </summary>
        public static void DestroyUILANResult()
        {
            if (_Instance == null)
            {
                return;
            }
            GetUIManager.CloseUIAndClearUIBuffer(_Instance.myGameObject);
        }
    }
}
