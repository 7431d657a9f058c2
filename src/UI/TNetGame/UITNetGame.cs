/*
 * Drives the in-match network HUD: the countdown, ping, a pause menu, and either a melee
 * leaderboard or red/blue team scores. It also turns on-screen buttons or a joystick into static
 * TNetInput state. Init registers every input handler and stores the static Instance that the
 * static Create methods need, and Dispose removes the same handlers. Reset(TNetGameManager) must
 * follow Init: it clears the UI, then binds the manager's alert, destroy and countdown callbacks.
 * Update polls ping and scores on one-second timers, and other HUD pieces are spawned through the
 * static Create methods and parented under this object.
 */
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.TNetGame;
using Assets.Game.Scripts.TNetGame.Enumeration;
using Assets.Game.Scripts.TNetGame.Game.Player;
using System.Text;
using TNet;
using UnityEngine;
using ELROREL.Core;
using ELROREL.UI;

namespace Assets.Game.Scripts.UI.TNetGame
{
    [AddComponentMenu("Game/UI/TNetGame/UITNetGame")]
    public class UITNetGame : UIBase
    {
        /// 单例模式
        protected static UITNetGame Instance;

        /// 游戏管理器
        public TNetGameManager game;

        /// 预设
        public GameObject prefab_UITNetGamePlayer;
        public GameObject prefab_UIKillTips;
        public GameObject prefab_UIBuffTips;

        /// 上方
        public Transform up;

        /// 下方
        public Transform down;

        /// 左方
        public Transform left;

        /// 右方
        public Transform right;

        /// 提示
        public Transform tips_LeftTop;
        public Transform tips_RightBottom;

        /// 显示游戏时间
        public UILabel lab_GameTime;

        /// 网络延迟
        public UILabel lab_Ping;

        /// 菜单
        public UILabel lab_Menu_Control;
        public UILabel lab_Menu_Contine;
        public UILabel lab_Menu_Exit;

        /// 分数
        public UILabel lab_HighScore;

        /// <summary>
        /// Rows of the melee leaderboard; updateHighScore walks this array by index and reads
        /// lab_Nicknames and lab_Scores at the same index, so those arrays need at least as many
        /// entries.
        /// </summary>
        public UILabel[] lab_Numbers;

        public UILabel[] lab_Nicknames;

        public UILabel[] lab_Scores;

        /// 团队模式
        public UILabel lab_TeamRedScore;
        public UILabel lab_TeamBlueScore;

        /// 按键
        public GameObject but_Menu;
        public GameObject but_Menu_Control;
        public GameObject but_Menu_Continue;
        public GameObject but_Menu_Exit;

        /// 切换
        public MyJoystick joystick;
        public GameObject but_JoystickUp;
        public GameObject but_Up;
        public GameObject but_Down;
        public GameObject but_Left;
        public GameObject but_Right;

        public UIButton uibut_Menu_Control;

        public GameObject pan_Menu;
        public GameObject pan_MeleeMode;
        public GameObject pan_TeamMode;

        /// <summary>
        /// Seconds since the last ping refresh; Update sets it back to 0 once it passes 1.
        /// </summary>
        private float _updatePingTimer;

        /// <summary>
        /// Same one-second pattern for the leaderboard, but it only advances while the game mode is
        /// MeleeMode.
        /// </summary>
        private float _updateHighScoreTimer;

        /// <summary>
        /// Advances only while the game mode is TeamMode.
        /// </summary>
        private float _updateTeamScoreTimer;

        /// <summary>
        /// Last team scores written to the labels, kept so updateTeamScore can skip writes when
        /// nothing changed.
        /// </summary>
        private int _teamRedScore;
        private int _teamBlueScore;

        /// <summary>
        /// Must run before the static Create methods can work and before Dispose, which removes
        /// exactly these handlers. but_JoystickUp and but_Up share the up handlers, so either one
        /// drives KEY_UP.
        /// </summary>
        public override void Init()
        {
            Instance = this;

            UIEventListener.Get(but_Menu).onPress += onMenuButtonPressHandler;
            UIEventListener.Get(but_Menu_Control).onPress += onMenuControlButtonPressHandler;
            UIEventListener.Get(but_Menu_Continue).onPress += onMenuContinueButtonPressHandler;
            UIEventListener.Get(but_Menu_Exit).onPress += onMenuExitButtonPressHandler;

            joystick.onControlState += onControlJoystickStateHandler;
            joystick.onControlJoystick += onControlJoystickHandler;

            UIEventListener.Get(but_JoystickUp).onPress += onUpButtonPressHandler;
            UIEventListener.Get(but_JoystickUp).onDragOver += onUpButtonDragOverHandler;
            UIEventListener.Get(but_JoystickUp).onDragOut += onUpButtonDragOutHandler;

            UIEventListener.Get(but_Up).onPress += onUpButtonPressHandler;
            UIEventListener.Get(but_Up).onDragOver += onUpButtonDragOverHandler;
            UIEventListener.Get(but_Up).onDragOut += onUpButtonDragOutHandler;

            UIEventListener.Get(but_Down).onPress += onDownButtonPressHandler;
            UIEventListener.Get(but_Down).onDragOver += onDownButtonDragOverHandler;
            UIEventListener.Get(but_Down).onDragOut += onDownButtonDragOutHandler;

            UIEventListener.Get(but_Left).onPress += onLeftButtonPressHandler;
            UIEventListener.Get(but_Left).onDragOver += onLeftButtonDragOverHandler;
            UIEventListener.Get(but_Left).onDragOut += onLeftButtonDragOutHandler;

            UIEventListener.Get(but_Right).onPress += onRightButtonPressHandler;
            UIEventListener.Get(but_Right).onDragOver += onRightButtonDragOverHandler;
            UIEventListener.Get(but_Right).onDragOut += onRightButtonDragOutHandler;

        }

        /// <summary>
        /// Localizes the menu and score headings, hides the menu panel and reapplies the saved
        /// control mode, which ends by resetting the input state.
        /// </summary>
        public override void Reset()
        {
            lab_Menu_Control.text = LanguageHelper.Instance.GetString("CONTROL");
            lab_Menu_Contine.text = LanguageHelper.Instance.GetString("CONTINUE");
            lab_Menu_Exit.text = LanguageHelper.Instance.GetString("EXIT");
            lab_HighScore.text = LanguageHelper.Instance.GetString("HIGH SCORE");
            // The cached scores are zeroed with the labels, so the next match redraws any score
            // other than 0.
            _teamRedScore = _teamBlueScore = 0;
            lab_TeamRedScore.text = lab_TeamBlueScore.text = "0";

            pan_Menu.SetActive(false);

            setControlButton();
            setControlMode();
        }

        /// <summary>
        /// Reset() runs first so labels and input are cleared before the game's callbacks are
        /// bound. The callbacks are assigned, not added, so each one replaces whatever handler the
        /// manager held before.
        /// </summary>
        public void Reset(TNetGameManager game)
        {
            Reset();
            this.game = game;

            game.onAlert = onAlertHandler;
            game.onDestroy = onDestroyHandler;
            game.onUpdateCountdown = onUpdateCountdownHandler;

            // Shows the starting countdown at once instead of waiting for the first
            // onUpdateCountdown call.
            setGameTime(game.countdown);

            setPing();

            configGameMode();
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_Menu).onPress -= onMenuButtonPressHandler;
            UIEventListener.Get(but_Menu_Control).onPress -= onMenuControlButtonPressHandler;
            UIEventListener.Get(but_Menu_Continue).onPress -= onMenuContinueButtonPressHandler;
            UIEventListener.Get(but_Menu_Exit).onPress -= onMenuExitButtonPressHandler;

            joystick.onControlState -= onControlJoystickStateHandler;
            joystick.onControlJoystick -= onControlJoystickHandler;

            UIEventListener.Get(but_JoystickUp).onPress -= onUpButtonPressHandler;
            UIEventListener.Get(but_JoystickUp).onDragOver -= onUpButtonDragOverHandler;
            UIEventListener.Get(but_JoystickUp).onDragOut -= onUpButtonDragOutHandler;

            UIEventListener.Get(but_Up).onPress -= onUpButtonPressHandler;
            UIEventListener.Get(but_Up).onDragOver -= onUpButtonDragOverHandler;
            UIEventListener.Get(but_Up).onDragOut -= onUpButtonDragOutHandler;

            UIEventListener.Get(but_Down).onPress -= onDownButtonPressHandler;
            UIEventListener.Get(but_Down).onDragOver -= onDownButtonDragOverHandler;
            UIEventListener.Get(but_Down).onDragOut -= onDownButtonDragOutHandler;

            UIEventListener.Get(but_Left).onPress -= onLeftButtonPressHandler;
            UIEventListener.Get(but_Left).onDragOver -= onLeftButtonDragOverHandler;
            UIEventListener.Get(but_Left).onDragOut -= onLeftButtonDragOutHandler;

            UIEventListener.Get(but_Right).onPress -= onRightButtonPressHandler;
            UIEventListener.Get(but_Right).onDragOver -= onRightButtonDragOverHandler;
            UIEventListener.Get(but_Right).onDragOut -= onRightButtonDragOutHandler;
        }

        /// <summary>
        /// Each timer adds Time.deltaTime until it is above 1 second, then resets to 0 and triggers
        /// a refresh. Refreshes therefore come about once a second, on the frame after the
        /// threshold is crossed.
        /// </summary>
        protected void Update()
        {
            if (_updatePingTimer > 1)
            {
                _updatePingTimer = 0f;

                setPing();
            }
            else
            {
                _updatePingTimer += Time.deltaTime;
            }

            // The leaderboard timer runs only in MeleeMode and the team timer only in TeamMode, so
            // the timer for the other mode stays frozen.
            if (TNetGameManager.GetGameMode() == TNetGameMode.MeleeMode)
            {
                if (_updateHighScoreTimer > 1)
                {
                    _updateHighScoreTimer = 0f;

                    updateHighScore();
                }
                else
                {
                    _updateHighScoreTimer += Time.deltaTime;
                }
            }

            if (TNetGameManager.GetGameMode() == TNetGameMode.TeamMode)
            {
                if (_updateTeamScoreTimer > 1)
                {
                    _updateTeamScoreTimer = 0f;

                    // The timer still resets when no game is bound; the scores simply wait for the
                    // next second.
                    if (game != null)
                    {
                        updateTeamScore(game.scoreRedTeam, game.scoreBlueTeam);
                    }
                }
                else
                {
                    _updateTeamScoreTimer += Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Splits seconds into zero-padded minutes and seconds: 125 gives minute 2 and second 5,
        /// shown as "02:05". Minutes of 100 or more show all their digits, and under 60 seconds the
        /// text turns red.
        /// </summary>
        private void setGameTime(int countdown)
        {
            int minute = countdown / 60;
            int second = countdown % 60;
            lab_GameTime.text = (minute >= 10 ? minute.ToString() : "0" + minute.ToString()) + ":" + (second >= 10 ? second.ToString() : "0" + second.ToString());
            lab_GameTime.color = countdown < 60 ? Color.red : Color.white;
        }

        /// <summary>
        /// Colors the ping by band: 0 or below is gray, up to 100 is green, up to 200 is yellow and
        /// anything higher is red. For example, 150 ms shows yellow.
        /// </summary>
        private void setPing()
        {
            lab_Ping.text = TNManager.ping + "ms";
            if (TNManager.ping <= 0)
            {
                lab_Ping.color = Color.gray;
            }
            else if (TNManager.ping <= 100)
            {
                lab_Ping.color = Color.green;
            }
            else if (TNManager.ping <= 200)
            {
                lab_Ping.color = Color.yellow;
            }
            else
            {
                lab_Ping.color = Color.red;
            }
        }

        /// <summary>
        /// A controlMode of 0 picks "but_control_0" and any other value picks "but_control_1",
        /// matching the two branches of setControlMode.
        /// </summary>
        private void setControlButton()
        {
            uibut_Menu_Control.normalSprite = GameLocalDataHelper.Instance.data.controlMode == 0 ? "but_control_0" : "but_control_1";
        }

        /// <summary>
        /// Mode 0 shows four direction buttons, and any other value shows the joystick plus its up
        /// button. The widgets of the other mode are hidden, so only one input set is visible at a
        /// time.
        /// </summary>
        private void setControlMode()
        {
            if (GameLocalDataHelper.Instance.data.controlMode == 0)
            {
                TNetInput.CONTROL_MODE = ControlMode.Button;

                joystick.myGameObject.SetActive(false);
                but_JoystickUp.SetActive(false);

                but_Up.SetActive(true);
                but_Down.SetActive(true);
                but_Left.SetActive(true);
                but_Right.SetActive(true);
            }
            else
            {
                TNetInput.CONTROL_MODE = ControlMode.Joystick;

                joystick.myGameObject.SetActive(true);
                but_JoystickUp.SetActive(true);

                but_Up.SetActive(false);
                but_Down.SetActive(false);
                but_Left.SetActive(false);
                but_Right.SetActive(false);
            }

            // Both branches end here, so every mode switch resets the joystick widget and calls
            // TNetInput.Rest.
            joystick.ResetUI();

            TNetInput.Rest();
        }

        /// <summary>
        /// Only MeleeMode and TeamMode change the panels; any other mode leaves them as they were.
        /// </summary>
        private void configGameMode()
        {
            if (TNetGameManager.GetGameMode() == TNetGameMode.MeleeMode)
            {
                pan_MeleeMode.SetActive(true);
                pan_TeamMode.SetActive(false);
            }

            if (TNetGameManager.GetGameMode() == TNetGameMode.TeamMode)
            {
                pan_MeleeMode.SetActive(false);
                pan_TeamMode.SetActive(true);
            }
        }

        /// <summary>
        /// Copies the manager's players into a list and sorts it with CompareTNetPlayerByScore,
        /// highest score first. Every row is blanked and set white before filling, so a row left
        /// from a departed player is cleared, and the local player's row turns yellow. With 3
        /// players and 5 rows, rows 0 to 2 are filled and rows 3 and 4 stay empty. The number
        /// label's text is never changed, only its color.
        /// </summary>
        private void updateHighScore()
        {
            List<TNetPlayer> players = new List<TNetPlayer>();
            TNetPlayer[] _players = TNetGameManager.Players.ToArray();
            for (int i = 0; i < _players.Length; i++)
            {
                players.Add(_players[i]);
            }
            players.Sort(CompareTNetPlayerByScore);

            for (int i = 0; i < lab_Numbers.Length; i++)
            {
                UILabel lab_Number = lab_Numbers[i];
                UILabel lab_Nickname = lab_Nicknames[i];
                UILabel lab_Score = lab_Scores[i];

                lab_Number.color = Color.white;
                lab_Nickname.text = string.Empty;
                lab_Nickname.color = Color.white;
                lab_Score.text = string.Empty;
                lab_Score.color = Color.white;

                if (i < players.Count)
                {
                    lab_Nickname.text = players[i].tno.owner.name;
                    lab_Score.text = players[i].score.ToString();
                    if (players[i].IsMine())
                    {
                        lab_Number.color = Color.yellow;
                        lab_Nickname.color = Color.yellow;
                        lab_Score.color = Color.yellow;
                    }
                }
            }
        }

        /// <summary>
        /// Each label is rewritten only when its score differs from the cached value, so unchanged
        /// scores cause no text update.
        /// </summary>
        private void updateTeamScore(int teamRedScore, int teamBlueScore)
        {
            if (_teamRedScore != teamRedScore)
            {
                _teamRedScore = teamRedScore;
                lab_TeamRedScore.text = _teamRedScore.ToString();
            }

            if (_teamBlueScore != teamBlueScore)
            {
                _teamBlueScore = teamBlueScore;
                lab_TeamBlueScore.text = _teamBlueScore.ToString();
            }
        }

        /// <summary>
        /// Orders players by descending score: with a.score 10 and b.score 7 it returns -1, placing
        /// a first, and equal scores return 0.
        /// </summary>
        public static int CompareTNetPlayerByScore(TNetPlayer a, TNetPlayer b)
        {
            if (a.score > b.score)
            {
                return -1;
            }

            if (a.score < b.score)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Returns null when no instance has run Init; otherwise the new marker's Reset parents it
        /// under this UI and binds it to tp.
        /// </summary>
        public static UITNetGamePlayer CreateUITNetGamePlayer(TNetPlayer tp)
        {
            if (Instance == null)
            {
                return null;
            }

            UITNetGamePlayer uiTNetGamePlayer = GameObject.Instantiate(Instance.prefab_UITNetGamePlayer).GetComponent<UITNetGamePlayer>();
            uiTNetGamePlayer.Reset(Instance, tp);

            return uiTNetGamePlayer;
        }

        public static void CreateUITNetKillTips()
        {
            if (Instance == null)
            {
                return;
            }

            // Random.Range with int bounds excludes the upper bound, so the index covers 0 to
            // Length - 1. The tip is placed inside the rectangle marked by tips_LeftTop and
            // tips_RightBottom.
            GameObject.Instantiate(Instance.prefab_UIKillTips).GetComponent<UITNetKillTips>().Reset(UIGame.KILL_TIPS_TEXTS[UnityEngine.Random.Range(0, UIGame.KILL_TIPS_TEXTS.Length)], Instance.myTransform, Instance.tips_LeftTop, Instance.tips_RightBottom);
        }

        public static void CreateUITNetBuffTips(string text, Color color, TNetPlayer tp)
        {
            if (Instance == null)
            {
                return;
            }

            // Does nothing when no instance has run Init; otherwise the tip is parented under this
            // UI and given the player it belongs to.
            GameObject.Instantiate(Instance.prefab_UIBuffTips).GetComponent<UITNetBuffTips>().Reset(text, color, Instance.myTransform, tp);
        }

        /// <summary>
        /// Shows the manager's message in an alert with no callback.
        /// </summary>
        private void onAlertHandler(string message)
        {
            IUIAlert _alert = gbb.GetUIManager.Alert();
            _alert.Show(message, null);
        }


        /// <summary>
        /// Bound to the manager's onDestroy, so the end of the game closes this UI through the UI
        /// manager.
        /// </summary>
        private void onDestroyHandler()
        {
            gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
        }

        private void onUpdateCountdownHandler(int countdown)
        {
            setGameTime(countdown);
        }

        /// <summary>
        /// NGUI's onPress passes true on press and false on release, and all the menu handlers act
        /// on release only. Opening the menu also asks the ad helper to show an interstitial.
        /// </summary>
        private void onMenuButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                pan_Menu.SetActive(true);

                RaldaZoAdsHelper.Instance.ShowInterstirialAd(2003);
            }
        }

        private void onMenuControlButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // Flips 0 to 1 and any other value to 0, then refreshes the button sprite and the
                // active controls from the new value.
                GameLocalDataHelper.Instance.data.controlMode = GameLocalDataHelper.Instance.data.controlMode == 0 ? 1 : 0;
                setControlButton();
                setControlMode();
            }
        }

        private void onMenuContinueButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                pan_Menu.SetActive(false);
            }
        }

        /// <summary>
        /// Acts only when a game is bound; without one the release is ignored.
        /// </summary>
        private void onMenuExitButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                if (game != null)
                {
                    game.DisconnectAndStopServer();
                }
            }
        }

        private void onControlJoystickStateHandler(bool state)
        {
            TNetInput.IS_JOYSTICK_CONTROL = state;
        }

        /// <summary>
        /// Intensity is capped at 1, so a drag past the joystick's range gives full strength; no
        /// lower bound is applied.
        /// </summary>
        private void onControlJoystickHandler(Vector3 direction, float intensity)
        {
            TNetInput.JOYSTICK_DIRECTION = direction;
            TNetInput.JOYSTICK_INTENSITY = intensity > 1f ? 1f : intensity;
        }

        /// <summary>
        /// Each direction key follows its button's press state. Drag over and drag out let a finger
        /// sliding across the buttons move the held key from one to the next without lifting.
        /// </summary>
        private void onUpButtonPressHandler(GameObject go, bool state)
        {
            TNetInput.KEY_UP = state;
        }

        private void onUpButtonDragOverHandler(GameObject go)
        {
            TNetInput.KEY_UP = true;
        }

        private void onUpButtonDragOutHandler(GameObject go)
        {
            TNetInput.KEY_UP = false;
        }

        private void onDownButtonPressHandler(GameObject go, bool state)
        {
            TNetInput.KEY_DOWN = state;
        }

        private void onDownButtonDragOverHandler(GameObject go)
        {
            TNetInput.KEY_DOWN = true;
        }

        private void onDownButtonDragOutHandler(GameObject go)
        {
            TNetInput.KEY_DOWN = false;
        }

        private void onLeftButtonPressHandler(GameObject go, bool state)
        {
            TNetInput.KEY_LEFT = state;
        }

        private void onLeftButtonDragOverHandler(GameObject go)
        {
            TNetInput.KEY_LEFT = true;
        }

        private void onLeftButtonDragOutHandler(GameObject go)
        {
            TNetInput.KEY_LEFT = false;
        }

        private void onRightButtonPressHandler(GameObject go, bool state)
        {
            TNetInput.KEY_RIGHT = state;
        }

        private void onRightButtonDragOverHandler(GameObject go)
        {
            TNetInput.KEY_RIGHT = true;
        }

        private void onRightButtonDragOutHandler(GameObject go)
        {
            TNetInput.KEY_RIGHT = false;
        }
    }
}
