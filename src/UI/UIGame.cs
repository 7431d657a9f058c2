/*
 * Drives the in-game HUD. Init stores the single instance in a static field and wires the buttons
 * and joystick to handlers that write static input flags on Person. Reset prepares the labels, the
 * control layout, the tutorial panel and the per-mode hearts and timer, and Update polls the game
 * mode's score and the saved gold each frame. Other code reaches the HUD through static helpers
 * that spawn tip, bubble and score prefabs or update hearts, time and the best-score marker; each
 * helper returns silently until Init has run. Dispose removes every handler Init added.
 */
using System;
using UnityEngine;
using ELROREL.Core;
using ELROREL.Core.Manager;
using ELROREL.UI;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.Player.Person;

namespace Assets.Game.Scripts.UI
{
	[AddComponentMenu("Game/UI/UIGame")]
	public class UIGame : UIBase
	{
		/// <summary>
		/// Set by Init and read by every static helper below, which all return early while it is
		/// null.
		/// </summary>
		private static UIGame _Instance;
		
		/// <summary>
		/// One entry is picked at random, with equal odds, for each kill tip.
		/// </summary>
		public static string[] KILL_TIPS_TEXTS = new string[] { 
			"[b]NICE KILL ![/b]",
			"[b]GOOD GAME ![/b]",
			"[b]SHOOT DOWN ![/b]"
		};
		
		public static string[] BOREDS = new string[]{
			"0-0","0-1","0-2","0-3","0-4"
		};
		
		public static string[] ANGRES = new string[]{
			"1-0","1-1","1-2"
		};
		
		public static string[] PANICS = new string[]{
			"2-0","2-1","2-2"
		};
		
		/// <summary>
		/// Passed with the bottom-right corner and the score label's centre to each kill tip
		/// spawned by CreateUIKillTips.
		/// </summary>
		public Transform pos_Tips_LEFTTOP;
		
		public Transform pos_Tips_RIGHTBOTTOM;
		
		public GameObject pre_UIBubble;
		public GameObject pre_UIItemTips;
		public GameObject pre_UIKillTips;
		public GameObject pre_UIScoreTips;
		
		public GameObject gam_Hearts;
		
		public GameObject[] spr_Hearts;
		
		public GameObject gam_BestScore;
		
		public GameObject gam_Time;
		
		public UILabel lab_Score;
		
		public UILabel lab_BestScore;
		
		public UILabel lab_Gold;
		
		public UILabel lab_Countdown;
		
		public UILabel lab_Time;
		
		public UILabel lab_Continue;
		
		public UILabel lab_Control;
		
		public UILabel lab_Exit;
		
		public UILabel lab_GameNote;
		
		public UILabel lab_Guid_Tips00;
		
		public UILabel lab_Guid_Tips01;
		
		public UILabel lab_Guid_Button_Start;
		
		public GameObject but_Pause;
		
		public GameObject but_Continue;
		
		public GameObject but_Control;
		
		public GameObject but_Exit;
		
		public GameObject but_Start;
		
		public UIButton uibut_Control;
		
		public MyJoystick joystick;
		
		public GameObject but_JoystickUp;
	
		public GameObject but_Left;
	
		public GameObject but_Right;
	
		public GameObject but_Up;
	
		public GameObject but_Down;
		
		public GameObject pan_Menu;
		
		public GameObject pan_Menu_Buttons;
		
		public GameObject pan_Menu_Countdown;
		
		public GameObject pan_Guid;
		
		public GameObject bg_Guid;
		
		public UIPlayTween pt_Gold;
		
		/// <summary>
		/// Last values written to the score and gold labels. Update compares against them, so the
		/// labels are rewritten and the gold tween replayed only on a change.
		/// </summary>
		private int _score;
		private int _gold;
		
		/// <summary>
		/// Must run before Reset and before any static helper, since it sets the instance they use.
		/// Handlers are added with +=, so a second Init without Dispose registers each of them
		/// twice.
		/// </summary>
		public override void Init ()
		{
			_Instance = this;
			
			// Makes every replay of the gold tween start from its beginning, so several quick gold
			// changes each restart the effect.
			pt_Gold.resetOnPlay = true;
			
			UIEventListener.Get(but_Pause).onPress += onPauseButtonPressHandler;
			
			UIEventListener.Get(but_Continue).onPress += onContinueButtonPressHandler;
			
			UIEventListener.Get(but_Control).onPress += onControlButtonPressHandler;
	
			UIEventListener.Get(but_Exit).onPress += onExitButtonPressHandler;
			
			UIEventListener.Get(but_Start).onPress += onStartButtonPressHandler;
			
			joystick.onControlState += onControlStateHandler;
			joystick.onControlJoystick += onControlJoystickHandler;
	
			// The joystick layout's up button shares the Up handlers with but_Up, so both drive
			// the same KEY_UP flag.
			UIEventListener.Get(but_JoystickUp).onPress += onUpButtonPressHandler;
			UIEventListener.Get(but_JoystickUp).onDragOver += onUpButtonDragOverHandler;
			UIEventListener.Get(but_JoystickUp).onDragOut += onUpButtonDragOutHandler;
			
			// Drag over and drag out keep the flag in step with a finger that slides onto or off a
			// button while pressing, not only with the press itself.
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
		/// The score starts at zero and gold at the saved total, matching what Update compares
		/// against, so the first frame rewrites no label and does not play the gold tween.
		/// </summary>
		public override void Reset ()
		{
			pan_Menu.SetActive(false);
			
			gam_BestScore.SetActive(false);
			
			_score = 0;
			lab_Score.text = _score.ToString();
			
			_gold = GameLocalDataHelper.Instance.data.gold;
			lab_Gold.text = _gold.ToString();
			
			lab_Continue.text = LanguageHelper.Instance.GetString("CONTINUE");
			lab_Control.text = LanguageHelper.Instance.GetString("CONTROL");
			lab_Exit.text = LanguageHelper.Instance.GetString("EXIT");
			
			setControlButton();
			
			setControlMode();
			
			setGameNote();
			
			// A counter below 3 shows the tutorial panel and pauses the game until the Start
			// button resumes play and raises the counter to 3.
			if(GameLocalDataHelper.Instance.data.guid < 3){
				lab_Guid_Tips00.text = LanguageHelper.Instance.GetString("CONTROL DIRECTION");
				lab_Guid_Tips01.text = LanguageHelper.Instance.GetString("ACCELERATOR");
				lab_Guid_Button_Start.text = LanguageHelper.Instance.GetString("START");
				bg_Guid.SetActive(true);
				pan_Guid.SetActive(true);
				BaseGameMode.Instance.Pause();
			}
			else{
				bg_Guid.SetActive(false);
				pan_Guid.SetActive(false);
			}
			
			// Created on every Reset; DestroyUIGame and the Exit handler destroy it again.
			UIAngrySystem.CreateUIAngrySystem();
			
			gameModeConfig();
		}
	
		/// <summary>
		/// Polls instead of subscribing: each frame the game mode's score and the saved gold are
		/// compared with the cached values, and only a difference touches the labels.
		/// </summary>
		private void Update()
		{
			if(_score != BaseGameMode.Instance.score){
				_score = BaseGameMode.Instance.score;
				lab_Score.text = _score.ToString();
			}
			
			if(_gold != GameLocalDataHelper.Instance.data.gold){
				_gold = GameLocalDataHelper.Instance.data.gold;
				lab_Gold.text = _gold.ToString();
				pt_Gold.Play(true);
			}
		}
		
		/// <summary>
		/// Mode 0 selects but_control_0 and any other value but_control_1, matching setControlMode,
		/// which also treats every non-zero mode as joystick.
		/// </summary>
		private void setControlButton()
		{
			if(GameLocalDataHelper.Instance.data.controlMode == 0){
				uibut_Control.normalSprite = "but_control_0";
			}
			else{
				uibut_Control.normalSprite = "but_control_1";
			}
		}
		
		/// <summary>
		/// Exactly one control set is active at a time: mode 0 shows the four direction buttons,
		/// any other value shows the joystick and its up button. Person.CONTROL_MODE is static, so
		/// player code sees the choice without a reference to this HUD. ResetUI runs after either
		/// branch.
		/// </summary>
		private void setControlMode()
		{
			if(GameLocalDataHelper.Instance.data.controlMode == 0){
				Person.CONTROL_MODE = ControlMode.Button;
				
				joystick.myGameObject.SetActive(false);
				but_JoystickUp.SetActive(false);
				
				but_Left.SetActive(true);
				but_Right.SetActive(true);
				but_Up.SetActive(true);
				but_Down.SetActive(true);
			}
			else{
				Person.CONTROL_MODE = ControlMode.Joystick;
				
				joystick.myGameObject.SetActive(true);
				but_JoystickUp.SetActive(true);
				
				but_Left.SetActive(false);
				but_Right.SetActive(false);
				but_Up.SetActive(false);
				but_Down.SetActive(false);
			}
			
			joystick.ResetUI();
		}
		
		/// <summary>
		/// The English sentence doubles as the key passed to LanguageHelper, so changing the text
		/// changes the lookup key.
		/// </summary>
		private void setGameNote()
		{
			string str = string.Empty;
			switch(BaseGameMode.SelectGameModeType){
				case GameModeType.EndlessMode:str = "Endless mode: 3 life hits more opponents";break;
				case GameModeType.OccupyMode:str = "Occupy mode: occupy the flag with the shortest time to accumulate power";break;
				case GameModeType.DestroyMode:str = "Destroy mode: unlimited life hits more opponents in less than 2 minutes";break;
				case GameModeType.CollectionMode:str = "Collection mode: collect more gemstones in 2 minutes to earn points";break;
			}
			
			lab_GameNote.text = LanguageHelper.Instance.GetString(str);
		}
		
		/// <summary>
		/// Each mode puts its own stored best score into the label and sets hearts and timer.
		/// Endless shows 3 hearts and hides the timer, destroy hides the hearts and shows 120 s as
		/// 02:00, collection shows 1 heart with 02:00, and occupy shows 3 hearts with 00:00.
		/// </summary>
		private void gameModeConfig()
		{
			if(BaseGameMode.SelectGameModeType == GameModeType.EndlessMode){
				lab_BestScore.text = "BEST " + GameLocalDataHelper.Instance.data.bestScore.ToString();
				SetHearts(3);
				gam_Time.SetActive(false);
			}
			else if(BaseGameMode.SelectGameModeType == GameModeType.DestroyMode){
				lab_BestScore.text = "BEST " + GameLocalDataHelper.Instance.data.bestScoreDestroyMode.ToString();
				gam_Hearts.SetActive(false);
				SetTime(120,Color.white);
			}
			else if(BaseGameMode.SelectGameModeType == GameModeType.CollectionMode){
				lab_BestScore.text = "BEST " + GameLocalDataHelper.Instance.data.bestScoreCollectionMode.ToString();
				SetHearts(1);
				SetTime(120,Color.white);
			}
			else if(BaseGameMode.SelectGameModeType == GameModeType.OccupyMode){
				lab_BestScore.text = "BEST " + GameLocalDataHelper.Instance.data.bestScoreOccupyMode.ToString();
				SetHearts(3);
				SetTime(0,Color.white);
			}
		}
		
		/// <summary>
		/// Each static spawner instantiates a fresh copy of its prefab and hands it the HUD and its
		/// arguments through SetExpression or Reset on the copy's component.
		/// </summary>
		public static void CreateUIBubble(PlayerObject player, ExpressionType type)
		{
			if(_Instance == null)return;
			
			UIBubble bubble = Instantiate(_Instance.pre_UIBubble).GetComponent<UIBubble>();
			bubble.SetExpression(_Instance,player,type);
		}
		
		public static void CreateUIItemTips(string text, Color color, PlayerObject playerObject)
		{
			if(_Instance == null)return;
			
			UIItemTips itemTips = Instantiate(_Instance.pre_UIItemTips).GetComponent<UIItemTips>();
			itemTips.Reset(text,color,_Instance,playerObject);
		}
		
		public static void CreateUIKillTips()
		{
			if(_Instance == null)return;
			
			UIKillTips uiKillTips = Instantiate(_Instance.pre_UIKillTips).GetComponent<UIKillTips>();
			// Random.Range with int bounds excludes the maximum, so the index is 0, 1 or 2 and
			// every text can be chosen.
			uiKillTips.Reset(
				KILL_TIPS_TEXTS[UnityEngine.Random.Range(0,KILL_TIPS_TEXTS.Length)],
				_Instance.myTransform,
				_Instance.pos_Tips_LEFTTOP,
				_Instance.pos_Tips_RIGHTBOTTOM,
				_Instance.lab_Score.worldCenter
			);
		}
		
		public static void CreateUIScoreTips(string text,Vector3 position)
		{
			if(_Instance == null)return;
			
			UIScoreTips uiKillTips = Instantiate(_Instance.pre_UIScoreTips).GetComponent<UIScoreTips>();
			uiKillTips.Reset(text,_Instance,position);
		}
		
		/// <summary>
		/// Hearts with an index below life are shown and the rest hidden. For example, life 2 with
		/// three hearts shows hearts 0 and 1. Zero or a negative value hides all of them, and a
		/// value above the array length shows all of them.
		/// </summary>
		public static void SetHearts(int life)
		{
			if(_Instance == null)return;
			
			for(int i = 0; i < _Instance.spr_Hearts.Length; i++){
				if(i < life){
					_Instance.spr_Hearts[i].SetActive(true);
				}
				else{
					_Instance.spr_Hearts[i].SetActive(false);
				}
			}
		}
		
		/// <summary>
		/// Shows the best-score marker when the score is nonzero, the marker is not already active,
		/// the stored best is not 0 (read from the label text gameModeConfig wrote), and the score
		/// has reached the best or is within 10 of it. For example, best 50 and score 42: 50 &lt;=
		/// 42 fails, but |50-42| = 8 &lt;= 10, so the marker appears. Once active, it is not
		/// checked again until Reset hides it.
		/// </summary>
		public static void CheckBestScore(int score)
		{
			if(_Instance == null)return;
			
			if(score != 0 && !_Instance.gam_BestScore.activeSelf && _Instance.lab_BestScore.text != "BEST 0"){
				switch(BaseGameMode.SelectGameModeType){
					case GameModeType.EndlessMode:{
						if(GameLocalDataHelper.Instance.data.bestScore <= score || Mathf.Abs(GameLocalDataHelper.Instance.data.bestScore - score) <= 10){
							_Instance.gam_BestScore.SetActive(true);
						}
					}break;
					case GameModeType.CollectionMode:{
						if(GameLocalDataHelper.Instance.data.bestScoreCollectionMode <= score || Mathf.Abs(GameLocalDataHelper.Instance.data.bestScoreCollectionMode - score) <= 10){
							_Instance.gam_BestScore.SetActive(true);
						}
					}break;
					case GameModeType.DestroyMode:{
						if(GameLocalDataHelper.Instance.data.bestScoreDestroyMode <= score || Mathf.Abs(GameLocalDataHelper.Instance.data.bestScoreDestroyMode - score) <= 10){
							_Instance.gam_BestScore.SetActive(true);
						}
					}break;
					case GameModeType.OccupyMode:{
						if(GameLocalDataHelper.Instance.data.bestScoreOccupyMode <= score || Mathf.Abs(GameLocalDataHelper.Instance.data.bestScoreOccupyMode - score) <= 10){
							_Instance.gam_BestScore.SetActive(true);
						}
					}break;
				}
			}
			
		}
		
		/// <summary>
		/// Formats seconds as mm:ss with leading zeros. For example, 125 gives min 2 and sec 5,
		/// shown as 02:05. Minutes are not capped, so 6000 reads 100:00.
		/// </summary>
		public static void SetTime(int time, Color color)
		{
			// Ignored while the timer object is inactive, which is the case in endless mode after
			// gameModeConfig.
			if(_Instance == null || !_Instance.gam_Time.activeSelf)return;
			
			int min = time/60;
			int sec = time%60;
			
			_Instance.lab_Time.text = (min >= 10 ? min.ToString() : "0" + min.ToString())
				+ ":" + (sec >= 10 ? sec.ToString() : "0" + sec.ToString());
			_Instance.lab_Time.color = color;
		}
		
		public static void ShowUIGame()
		{
			if(_Instance == null)return;
			_Instance.Show();
		}
		
		/// <summary>
		/// Hiding may happen while buttons still hold input flags, so Person's joystick and key
		/// state are reset along with it.
		/// </summary>
		public static void HideUIGame()
		{
			if(_Instance == null)return;
			_Instance.Hide();
			Person.ResetJoystick();
			Person.ResetKey();
		}
		
		/// <summary>
		/// Closes the HUD through the UI manager and destroys the angry system Reset created. The
		/// Exit handler repeats these two steps before loading a scene.
		/// </summary>
		public static void DestroyUIGame()
		{
			if(_Instance == null)return;
			gbb.GetUIManager.CloseUIAndClearUIBuffer(_Instance.myGameObject);
			
			UIAngrySystem.DestroyUIAngrySystem();
		}
		
		#region Event Handler

		/// <summary>
		/// Like the other button handlers, acts on release (state false). Pausing opens the menu
		/// with its buttons shown and the countdown hidden, then requests an interstitial ad.
		/// </summary>
		private void onPauseButtonPressHandler(GameObject go, bool state)
		{
			if(!state){
				BaseGameMode.Instance.Pause();
				pan_Menu.SetActive(true);
				pan_Menu_Buttons.SetActive(true);
				pan_Menu_Countdown.SetActive(false);
				RaldaZoAdsHelper.Instance.ShowInterstirialAd(1003);
			}
		}
		
		/// <summary>
		/// Resuming runs a 3-2-1 countdown instead of playing at once. The lambda captures the
		/// local count, and each timer tick decrements it. The ticks that reach 2 and 1 update the
		/// label and play the sound; the tick that reaches 0 stops the timer, closes the menu and
		/// resumes play.
		/// </summary>
		private void onContinueButtonPressHandler(GameObject go,bool state)
		{
			if(!state){
				pan_Menu_Buttons.SetActive(false);
				pan_Menu_Countdown.SetActive(true);
				int count = 3;
				lab_Countdown.text = count.ToString();
				
				gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Countdown);
				
				gbb.GetTimeManager.timerManager.Regist((t)=>{
					
					count--;
					
					if(count > 0){
						
						lab_Countdown.text = count.ToString();
						gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Countdown);
						
					}
					else{
						t.state = TimerStateType.Stop;
						pan_Menu.SetActive(false);
						BaseGameMode.Instance.Play();
					}
				},1,-1);
			}
		}
		
		/// <summary>
		/// Flips the mode between 0 and 1 and reapplies the button sprite and the control layout
		/// straight away, mid-game.
		/// </summary>
		private void onControlButtonPressHandler(GameObject go, bool state)
		{
			if(!state){
				GameLocalData data = GameLocalDataHelper.Instance.data;
				data.controlMode = GameLocalDataHelper.Instance.data.controlMode == 0 ? 1 : 0;
				setControlButton();
				setControlMode();
			}
		}
		
		/// <summary>
		/// Saves local data first, then closes the HUD, destroys the angry system and loads a scene
		/// through LoadSceneBySelect(false).
		/// </summary>
		private void onExitButtonPressHandler(GameObject go,bool state)
		{
			if(!state){
				GameLocalDataHelper.Instance.Save();
				gbb.GetUIManager.CloseUIAndClearUIBuffer(this.myGameObject);
				
				UIAngrySystem.DestroyUIAngrySystem();
				
				BaseGameMode.LoadSceneBySelect(false);
			}
		}
		
		/// <summary>
		/// Raising the counter to 3 keeps the tutorial from showing on later Resets; values already
		/// 3 or above are left as they are.
		/// </summary>
		private void onStartButtonPressHandler(GameObject go,bool state)
		{
			if(!state){
				if(GameLocalDataHelper.Instance.data.guid < 3){
					GameLocalDataHelper.Instance.data.guid = 3;
				}
				bg_Guid.SetActive(false);
				pan_Guid.SetActive(false);
				BaseGameMode.Instance.Play();
			}
		}
		
		private void onControlStateHandler(bool state)
		{
			Person.IS_JOYSTICK_CONTROL = state;
		}

		/// <summary>
		/// Intensity above 1 is clamped to 1; smaller values pass through unchanged.
		/// </summary>
		private void onControlJoystickHandler(Vector3 direction,float intensity)
		{
			Person.JOYSTICK_DIRECTION = direction;
			Person.JOYSTICK_INTENSITY = intensity > 1.0f ? 1.0f : intensity;
		}
		
		/// <summary>
		/// Each direction keeps one static flag on Person. A press sets it to the press state, drag
		/// over sets it true and drag out sets it false.
		/// </summary>
		private void onLeftButtonPressHandler(GameObject go,bool state)
		{
			Person.KEY_LEFT = state;
		}
		
		private void onLeftButtonDragOverHandler(GameObject go)
		{
			Person.KEY_LEFT = true;
		}
		
		private void onLeftButtonDragOutHandler(GameObject go)
		{
			Person.KEY_LEFT = false;
		}
		
		private void onRightButtonPressHandler(GameObject go,bool state)
		{
			Person.KEY_RIGHT = state;
		}
		
		private void onRightButtonDragOverHandler(GameObject go)
		{
			Person.KEY_RIGHT = true;
		}
		
		private void onRightButtonDragOutHandler(GameObject go)
		{
			Person.KEY_RIGHT = false;
		}
		
		private void onUpButtonPressHandler(GameObject go,bool state)
		{
			Person.KEY_UP = state;
		}
		
		private void onUpButtonDragOverHandler(GameObject go)
		{
			Person.KEY_UP = true;
		}
		
		private void onUpButtonDragOutHandler(GameObject go)
		{
			Person.KEY_UP = false;
		}
		
		private void onDownButtonPressHandler(GameObject go,bool state)
		{
			Person.KEY_DOWN = state;
		}
		
		private void onDownButtonDragOverHandler(GameObject go)
		{
			Person.KEY_DOWN = true;
		}
		
		private void onDownButtonDragOutHandler(GameObject go)
		{
			Person.KEY_DOWN = false;
		}
		
		#endregion
		
		/// <summary>
		/// Removes exactly the handlers Init added, including the Up handlers registered on both
		/// but_JoystickUp and but_Up.
		/// </summary>
		public override void Dispose ()
		{
			UIEventListener.Get(but_Pause).onPress -= onPauseButtonPressHandler;
			
			UIEventListener.Get(but_Continue).onPress -= onContinueButtonPressHandler;
			
			UIEventListener.Get(but_Control).onPress -= onControlButtonPressHandler;
	
			UIEventListener.Get(but_Exit).onPress -= onExitButtonPressHandler;
			
			UIEventListener.Get(but_Start).onPress -= onStartButtonPressHandler;
			
			joystick.onControlState -= onControlStateHandler;
			joystick.onControlJoystick -= onControlJoystickHandler;
	
			UIEventListener.Get(but_JoystickUp).onPress -= onUpButtonPressHandler;
			UIEventListener.Get(but_JoystickUp).onDragOver -= onUpButtonDragOverHandler;
			UIEventListener.Get(but_JoystickUp).onDragOut -= onUpButtonDragOutHandler;
			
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
	}
}
