/*
 * Drives the in-match LAN screen: a countdown clock, a score table refreshed about once per
 * second, and four on-screen direction buttons. The buttons write key flags onto the local
 * LANPlayerObject. Init stores the instance in a static field so that network-side code can reach
 * it through the static helpers. Those helpers are SetPlayerObject, CreateUILANPlayer and
 * DestroyUILANGame, and each does nothing until Init has run. Reset draws the clock and table once
 * right away. Update then redraws the clock whenever the game time changes and refreshes the table
 * on its own one-second timer.
 */
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.LANGame;
using Assets.Game.Scripts.LANGame.LANPlayer;
using Assets.Game.Scripts.Moudel;
using Assets.Game.Scripts.Player;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using ELROREL.Core;
using static ELROREL.Core.gbb;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.UI
{
    /// <summary>
    /// LAN联机游戏界面
    /// </summary>
    [AddComponentMenu("Game/UI/UILANGame")]
    public class UILANGame : UIBase
    {
        /// <summary>
        /// Set in Init and read by the static helpers, which return early while it is null.
        /// </summary>
        private static UILANGame _Instance;

        public GameObject prefab_UILANPlayer;

        public UILabel lab_Time;
        public UILabel lab_HighScores;
        public UILabel[] lab_Numbers;
        public UILabel[] lab_Nicknames;
        public UILabel[] lab_Scores;

        public GameObject but_Exit;
        public GameObject but_Left;
        public GameObject but_Right;
        public GameObject but_Up;
        public GameObject but_Down;

        public Transform left;
        public Transform right;
        public Transform up;
        public Transform bottom;

        /// <summary>
        /// The local player's object; it stays null until SetPlayerObject runs, and until then the
        /// direction buttons have no effect and no row is highlighted.
        /// </summary>
        public LANPlayerObject playerObject;

        /// <summary>
        /// Last whole-second value drawn on lab_Time; Update compares it with the game time so the
        /// label is only rebuilt when the second changes.
        /// </summary>
        private int _time;
        /// <summary>
        /// Seconds accumulated since the last score refresh; it is reset to 0 on each refresh.
        /// </summary>
        private float _updateHighScoresTimer;

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            _Instance = this;
            // Each button gets press, drag-over and drag-out handlers, so a finger sliding from
            // one arrow to another changes direction without lifting; Dispose must remove exactly
            // this set.
            UIEventListener.Get(but_Exit).onPress += onExitButtonPressHandler;
            UIEventListener.Get(but_Left).onPress += onLeftButtonPressHandler;
            UIEventListener.Get(but_Left).onDragOver += onLeftButtonDragOverHandler;
            UIEventListener.Get(but_Left).onDragOut += onLeftButtonDragOutHandler;
            UIEventListener.Get(but_Right).onPress += onRightButtonPressHandler;
            UIEventListener.Get(but_Right).onDragOver += onRightButtonDragOverHandler;
            UIEventListener.Get(but_Right).onDragOut += onRightButtonDragOutHandler;
            UIEventListener.Get(but_Up).onPress += onUpButtonPressHandler;
            UIEventListener.Get(but_Up).onDragOver += onUpButtonDragOverHandler;
            UIEventListener.Get(but_Up).onDragOut += onUpButtonDragOutHandler;
            UIEventListener.Get(but_Down).onPress += onDownButtonPressHandler;
            UIEventListener.Get(but_Down).onDragOver += onDownButtonDragOverHandler;
            UIEventListener.Get(but_Down).onDragOut += onDownButtonDragOutHandler;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
            lab_HighScores.text = LanguageHelper.Instance.GetString("HighScores");
            _time = 0;
            _updateHighScoresTimer = 0;
            // The clock and table are drawn immediately here instead of waiting for the first
            // Update tick or the one-second timer.
            setTime(LANGameManager.GetGameTime());
            updateHighScores();
        }

        /// <summary>
        /// 释放
        /// </summary>
        public override void Dispose()
        {
            UIEventListener.Get(but_Exit).onPress -= onExitButtonPressHandler;
            UIEventListener.Get(but_Left).onPress -= onLeftButtonPressHandler;
            UIEventListener.Get(but_Left).onDragOver -= onLeftButtonDragOverHandler;
            UIEventListener.Get(but_Left).onDragOut -= onLeftButtonDragOutHandler;
            UIEventListener.Get(but_Right).onPress -= onRightButtonPressHandler;
            UIEventListener.Get(but_Right).onDragOver -= onRightButtonDragOverHandler;
            UIEventListener.Get(but_Right).onDragOut -= onRightButtonDragOutHandler;
            UIEventListener.Get(but_Up).onPress -= onUpButtonPressHandler;
            UIEventListener.Get(but_Up).onDragOver -= onUpButtonDragOverHandler;
            UIEventListener.Get(but_Up).onDragOut -= onUpButtonDragOutHandler;
            UIEventListener.Get(but_Down).onPress -= onDownButtonPressHandler;
            UIEventListener.Get(but_Down).onDragOver -= onDownButtonDragOverHandler;
            UIEventListener.Get(but_Down).onDragOut -= onDownButtonDragOutHandler;
        }

        /// <summary>
        /// Update
        /// </summary>
        private void Update()
        {
            if (_time != LANGameManager.GetGameTime())
            {
                setTime(LANGameManager.GetGameTime());
            }
            // The frame that triggers a refresh adds no deltaTime, so refreshes come roughly every
            // second plus one frame.
            if (_updateHighScoresTimer >= 1)
            {
                _updateHighScoresTimer = 0;
                updateHighScores();
            }
            else
            {
                _updateHighScoresTimer += Time.deltaTime;
            }
        }

        /// <summary>
        /// 退出按钮按下
        /// </summary>
        private void onExitButtonPressHandler(GameObject go, bool state)
        {
            // Acts on release (state false), not on the initial press.
            if (!state)
            {
                LobbyMoudel.IsNeedLoadingPlayExit = false;
                LobbyMoudel.IsNeedRunUILogic = true;
                // A running server means this peer is the host, so it stops hosting; otherwise it
                // only disconnects its client.
                if (NetworkServer.active)
                {
                    LANNetwork.Instance.StopHost();
                }
                else
                {
                    LANNetwork.Instance.StopClient();
                }
                SceneManager.LoadScene("lobby");
                GetUIManager.CloseUIAndClearUIBuffer(this.myGameObject);
            }
        }

        /// <summary>
        /// 左方向按钮按下
        /// </summary>
        private void onLeftButtonPressHandler(GameObject go, bool state)
        {
            // The press state passes straight through: true on press, false on release.
            setPlayerKey(KeyCode.LeftArrow, state);
        }

        /// <summary>
        /// 左方向按钮拖入
        /// </summary>
        private void onLeftButtonDragOverHandler(GameObject go)
        {
            // Dragging onto the button counts as pressing it.
            setPlayerKey(KeyCode.LeftArrow, true);
        }

        /// <summary>
        /// 左方向按钮拖出
        /// </summary>
        private void onLeftButtonDragOutHandler(GameObject go)
        {
            // Dragging off the button releases it, so the direction does not stay stuck on.
            setPlayerKey(KeyCode.LeftArrow, false);
        }

        /// <summary>
        /// 右方向按钮按下
        /// </summary>
        private void onRightButtonPressHandler(GameObject go, bool state)
        {
            setPlayerKey(KeyCode.RightArrow, state);
        }

        /// <summary>
        /// 右方向按钮拖入
        /// </summary>
        private void onRightButtonDragOverHandler(GameObject go)
        {
            setPlayerKey(KeyCode.RightArrow, true);
        }

        /// <summary>
        /// 右方向按钮拖出
        /// </summary>
        private void onRightButtonDragOutHandler(GameObject go)
        {
            setPlayerKey(KeyCode.RightArrow, false);
        }

        /// <summary>
        /// 上方向按钮按下
        /// </summary>
        private void onUpButtonPressHandler(GameObject go, bool state)
        {
            setPlayerKey(KeyCode.UpArrow, state);
        }

        /// <summary>
        /// 上方向按钮拖入
        /// </summary>
        private void onUpButtonDragOverHandler(GameObject go)
        {
            setPlayerKey(KeyCode.UpArrow, true);
        }

        /// <summary>
        /// 上方向按钮拖出
        /// </summary>
        private void onUpButtonDragOutHandler(GameObject go)
        {
            setPlayerKey(KeyCode.UpArrow, false);
        }

        /// <summary>
        /// 下方向按钮按下
        /// </summary>
        private void onDownButtonPressHandler(GameObject go, bool state)
        {
            setPlayerKey(KeyCode.DownArrow, state);
        }

        /// <summary>
        /// 下方向按钮拖入
        /// </summary>
        private void onDownButtonDragOverHandler(GameObject go)
        {
            setPlayerKey(KeyCode.DownArrow, true);
        }

        /// <summary>
        /// 下方向按钮拖出
        /// </summary>
        private void onDownButtonDragOutHandler(GameObject go)
        {
            setPlayerKey(KeyCode.DownArrow, false);
        }

        /// <summary>
        /// 设置玩家输入
        /// </summary>
        private void setPlayerKey(KeyCode key, bool state)
        {
            // Input is dropped until a player object is assigned; keys other than the four arrows
            // are ignored.
            if (playerObject != null)
            {
                switch (key)
                {
                    case KeyCode.LeftArrow:
                        playerObject.keyLeft = state;
                        break;
                    case KeyCode.RightArrow:
                        playerObject.keyRight = state;
                        break;
                    case KeyCode.UpArrow:
                        playerObject.keyUp = state;
                        break;
                    case KeyCode.DownArrow:
                        playerObject.keyDown = state;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 设置时间
        /// </summary>
        private void setTime(int seconds)
        {
            _time = seconds;
            // Splits the total into minutes and seconds; e.g. 125 gives m = 2, seconds = 5, shown
            // as "02:05" in white, while 45 shows "00:45" in red because it is under 60.
            int m = _time / 60;
            seconds = _time % 60;
            lab_Time.text = getTimeString(m) + ":" + getTimeString(seconds);
            lab_Time.color = _time < 60 ? Color.red : Color.white;
        }

        /// <summary>
        /// 获取时间字符串
        /// </summary>
        private string getTimeString(int t)
        {
            // Pads single digits with a leading zero: 7 becomes "07", while 12 stays "12".
            return t >= 10 ? t.ToString() : "0" + t.ToString();
        }

        /// <summary>
        /// 更新积分列表
        /// </summary>
        private void updateHighScores()
        {
            // Sorts a copy so the shared LANGameManager.players list keeps its own order.
            List<LANPlayerObject> list = new List<LANPlayerObject>(LANGameManager.players);
            list.Sort(LANPlayerObject.CompareScore);
            // Row count comes from lab_Nicknames, and lab_Numbers and lab_Scores are indexed by
            // the same i, so those arrays must be at least as long; players beyond the row count
            // are not shown.
            for (int i = 0; i < lab_Nicknames.Length; i++)
            {
                UILabel lab_Number = lab_Numbers[i];
                UILabel lab_Nickname = lab_Nicknames[i];
                UILabel lab_Score = lab_Scores[i];
                lab_Number.color = Color.white;
                // Every row is blanked and set to white first, so rows left over from a player who
                // has gone are cleared.
                lab_Nickname.text = string.Empty;
                lab_Nickname.color = Color.white;
                lab_Score.text = string.Empty;
                lab_Score.color = Color.white;
                if (i < list.Count)
                {
                    lab_Nickname.text = list[i].nickname;
                    lab_Score.text = list[i].score.ToString();
                    // Compares object references, so only the local player's row turns yellow,
                    // even if another player has the same nickname.
                    if (playerObject == list[i])
                    {
                        lab_Number.color = Color.yellow;
                        lab_Nickname.color = Color.yellow;
                        lab_Score.color = Color.yellow;
                    }
                }
            }
        }

        /// <summary>
        /// 设置玩家对象
        /// </summary>
        public static void SetPlayerObject(LANPlayerObject playerObject)
        {
            if (_Instance == null)
            {
                return;
            }
            _Instance.playerObject = playerObject;
        }

        /// <summary>
        /// 创建LAN玩家UI
        /// </summary>
        public static void CreateUILANPlayer(LANPlayerObject playerObject)
        {
            if (_Instance == null)
            {
                return;
            }
            // Spawns one name marker for the given player and parents it under this screen so it
            // draws with the rest of the UI.
            UILANPlayer uiLANPlayer = Object.Instantiate(_Instance.prefab_UILANPlayer).GetComponent<UILANPlayer>();
            uiLANPlayer.myTransform.parent = _Instance.myTransform;
            // Assigning parent keeps the world scale, so the local scale is reset to one to undo
            // the parent's scaling.
            uiLANPlayer.myTransform.localScale = Vector3.one;
            // UILANPlayer.Reset records this screen so the marker can read its edge transforms
            // when clamping.
            uiLANPlayer.Reset(_Instance, playerObject);
        }

        /// <summary>
        /// 销毁UI
        /// </summary>
        public static void DestroyUILANGame()
        {
            if (_Instance == null)
            {
                return;
            }
            GetUIManager.CloseUIAndClearUIBuffer(_Instance.myGameObject);
        }
    }
}
