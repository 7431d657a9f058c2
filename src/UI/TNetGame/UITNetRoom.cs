/*
 * Runs the pre-match LAN room screen: it shows the chosen game mode and scene, a panel per player
 * slot, and the buttons for starting, readying, picking a car and switching teams. Reset(room)
 * attaches a TNetRoomManager, which then drives the screen through callbacks: room data (mode and
 * scene), per-player data, a player leaving, and the countdown ticks. Button presses and menu
 * choices are forwarded back to the room. The host gets the start button and editable mode and
 * scene menus; other players get the ready and cancel buttons, which setReadyToStart swaps as
 * their ready state comes back from the room. The current mode and scene are read from static
 * fields on TNetRoomManager.
 */
using UnityEngine;
using Assets.Game.Scripts.TNetGame;
using Assets.Game.Scripts.TNetGame.Enumeration;
using Assets.Game.Scripts.TNetGame.Room;
using Assets.Game.Scripts.Data;
using ELROREL;
using Core = ELROREL.Core;
using ELROREL.UI;

namespace Assets.Game.Scripts.UI.TNetGame
{
	/// <summary>
	/// 局域网对战游戏房间界面。
	/// </summary>
	[AddComponentMenu("Game/UI/TNetGame/UITNetRoom")]
	public class UITNetRoom : UIBase
	{
		/// <summary>
		/// Set by Reset(room); every handler that calls into the room checks it for null first.
		/// </summary>
		public TNetRoomManager room;

		public UILabel lab_GameMode;

		public UILabel lab_GameScene;

		public UILabel lab_StartGame;

		public UILabel lab_ReadyToStart;

		public UILabel lab_ReadyToCancel;

		public GameObject but_Exit;

		public GameObject but_StartGame;

		public GameObject but_ReadyToStart;

		public GameObject but_ReadyToCancel;

		public GameObject but_SelectCar;

		public GameObject but_TeamColor;

		public UIButton uibut_TeamColor;

		public MyMenu menu_GameMode;

		public MyMenu menu_GameScene;

		public UITNetRoomPlayer[] ui_RoomPlayers;

		public GameObject panel_Countdown;

		public AudioClip audio_Countdown;

		public AudioClip audio_Start;

		public UILabel lab_Countdown;

		public UIPlayTween tween_Countdown;


		#region UIBase

		/// <summary>
		/// 初始化界面。
		/// </summary>
		public override void Init()
		{
			UIEventListener.Get(but_Exit).onPress+=onExitButtonPressHandler;
			UIEventListener.Get(but_StartGame).onPress+=onStartGameButtonPressHandler;
			UIEventListener.Get(but_ReadyToStart).onPress+=onReadyToStartButtonPressHandler;
			UIEventListener.Get(but_ReadyToCancel).onPress+=onReadyToCancelButtonPressHandler;
			UIEventListener.Get(but_SelectCar).onPress+=onSelectCarButtonPressHandler;
			UIEventListener.Get(but_TeamColor).onPress+=onTeamColorButtonPressHandler;
			menu_GameMode.onClickItem+=onMenuGameModeClickItemHandler;
			menu_GameScene.onClickItem+=onMenuGameSceneClickItemHandler;

			tween_Countdown.resetOnPlay=true;
		}

		/// <summary>
		/// 重置界面
		/// </summary>
		public override void Reset()
		{
			lab_GameMode.text=LanguageHelper.Instance.GetString("MODE:");
			lab_GameScene.text=LanguageHelper.Instance.GetString("SCENE:");
			lab_StartGame.text=LanguageHelper.Instance.GetString("START GAME");
			lab_ReadyToStart.text=LanguageHelper.Instance.GetString("READY");
			lab_ReadyToCancel.text=LanguageHelper.Instance.GetString("CANCEL");

			// The mode enum is cast to byte and turned into text, so the menu items must be named
			// "0" and "1" for getGameModeNameString to find them.
			menu_GameMode.myLabel.text=getGameModeNameString(((byte)TNetRoomManager.GameMode).ToString());
			menu_GameMode.CloseMenu();
			for(int i=0;i<menu_GameMode.items.Length;i++)
			{
				menu_GameMode.items[i].myLabel.text=getGameModeNameString(menu_GameMode.items[i].name);
			}

			menu_GameScene.myLabel.text=getGameSceneNameString(TNetRoomManager.SceneID);
			menu_GameScene.CloseMenu();
			for(int i=0;i<menu_GameScene.items.Length;i++)
			{
				// Scene menu item names are parsed as map IDs; a name that is not an integer makes
				// int.Parse throw.
				menu_GameScene.items[i].myLabel.text=getGameSceneNameString(int.Parse(menu_GameScene.items[i].name));
			}

			// Every slot starts empty until player data arrives.
			for(int i=0;i<ui_RoomPlayers.Length;i++)
			{
				ui_RoomPlayers[i].Reset();
			}

			panel_Countdown.SetActive(false);
		}

		/// <summary>
		/// 重置界面。
		/// </summary>
		public void Reset(TNetRoomManager room)
		{
			Reset();
			
			this.room=room;
			room.onAlert=onAlertHandler;
			room.onDestroy=onDestroyHandler;
			room.onSyncRoomData=onSyncRoomDataHandler;
			room.onSyncRoomPlayerData=onSyncRoomPlayerDataHandler;
			room.onSyncRoomPlayerLeft=onSyncRoomPlayerLeftHandler;
			room.onStartCountdown=onStartCountdownHandler;
			room.onCountdown=onCountdownHandler;
			room.onEndCountdown=onEndCountdownHandler;

			// The host controls mode, scene and the start; clients can only ready up.
			if(TNet.TNManager.isHosting)
			{
				but_StartGame.SetActive(true);
				but_ReadyToStart.SetActive(false);
				but_ReadyToCancel.SetActive(false);

				menu_GameMode.isEnabled=true;
				menu_GameScene.isEnabled=true;
			}
			else
			{
				but_StartGame.SetActive(false);
				but_ReadyToStart.SetActive(true);
				but_ReadyToCancel.SetActive(false);

				menu_GameMode.isEnabled=false;
				menu_GameScene.isEnabled=false;
			}
		}

		/// <summary>
		/// 回收资源。
		/// </summary>
		public override void Dispose()
		{
			UIEventListener.Get(but_Exit).onPress-=onExitButtonPressHandler;
			UIEventListener.Get(but_StartGame).onPress-=onStartGameButtonPressHandler;
			UIEventListener.Get(but_ReadyToStart).onPress-=onReadyToStartButtonPressHandler;
			UIEventListener.Get(but_ReadyToCancel).onPress-=onReadyToCancelButtonPressHandler;
			UIEventListener.Get(but_SelectCar).onPress-=onSelectCarButtonPressHandler;
			UIEventListener.Get(but_TeamColor).onPress-=onTeamColorButtonPressHandler;
			menu_GameMode.onClickItem-=onMenuGameModeClickItemHandler;
			menu_GameScene.onClickItem-=onMenuGameSceneClickItemHandler;
		}

		#endregion


		#region Methond

		/// <summary>
		/// 游戏模式名称字符串
		/// </summary>
		private string getGameModeNameString(string str)
		{
			switch(str)
			{
			// "0" and "1" are the byte values of MeleeMode and TeamMode; any other value shows the
			// unlocalised "None".
			case "0"://0:MeleeMode
				return LanguageHelper.Instance.GetString("MELEE");
			case "1"://1:TeamMode
				return LanguageHelper.Instance.GetString("TEAM");
			default:
				return "None";
			}
		}

		/// <summary>
		/// 游戏场景名称字符串。
		/// </summary>
		private string getGameSceneNameString(int id)
		{
			// Looks up the map by ID and localises its English name; an unknown ID gives "None".
			Model.MapModel mm=GlobalRes.Instance.GetMapModel(id); 
			if(mm!=null)
			{
				return LanguageHelper.Instance.GetString(mm.name_EN);
			}
			
			return "None";
		}

		/// <summary>
		/// 获取槽对应的房间玩家界面。
		/// </summary>
		private UITNetRoomPlayer getUINetRoomPlayerBySlot(byte slot)
		{
			// Linear search over the slot panels; returns null when no panel has that slot number.
			for(int i=0;i<ui_RoomPlayers.Length;i++)
			{
				if(ui_RoomPlayers[i].slot==slot)
				{
					return ui_RoomPlayers[i];
				}
			}
			
			return null;
		}

		/// <summary>
		/// 设置准备开始状态。
		/// isHosting:是否服务器
		/// isStartCountdown:是否开始倒计时
		/// isReadyToStart:是否准备开始
		/// </summary>
		private void setReadyToStart(bool isHosting,bool isStartCountdown,bool isReadyToStart)
		{
			// Both ready buttons are hidden first, so for the host or once a countdown has begun
			// they stay hidden.
			but_ReadyToStart.SetActive(false);
			but_ReadyToCancel.SetActive(false);
			
			if(!isHosting && !isStartCountdown)
			{
				// While a client is ready, only cancel is offered; exit, car choice and team
				// switching are hidden so the player's choices are fixed while flagged ready.
				if(isReadyToStart)
				{
					but_ReadyToCancel.SetActive(true);
					but_Exit.SetActive(false);
					but_SelectCar.SetActive(false);
					but_TeamColor.SetActive(false);
				}
				else
				{
					but_ReadyToStart.SetActive(true);
					but_Exit.SetActive(true);
					but_SelectCar.SetActive(true);
					// The team button comes back only in team mode.
					if(TNetRoomManager.GameMode==TNetGameMode.TeamMode)
					{
						but_TeamColor.SetActive(true);
					}
				}
			}
		}

		#endregion


		#region Handler

		/// <summary>
		/// 警告处理。
		/// </summary>
		private void onAlertHandler(string message)
		{
			Core.gbb.GetUIManager.Alert().Show(message);
		}
		
		/// <summary>
		/// 销毁处理。
		/// </summary>
		private void onDestroyHandler()
		{
			Core.gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
		}

		/// <summary>
		/// 同步房间数据处理。
		/// </summary>
		private void onSyncRoomDataHandler(byte gameMode,byte sceneID)
		{
			menu_GameMode.myLabel.text=getGameModeNameString(gameMode.ToString());
			menu_GameScene.myLabel.text=getGameSceneNameString(sceneID);
			// Melee hides the team button and every flag. Team mode shows the team button to the
			// host or to a client that is not ready, and flags only for slots that have a car
			// displayed, which marks them as occupied.
			switch((TNetGameMode)gameMode)
			{
			case TNetGameMode.MeleeMode:
				but_TeamColor.SetActive(false);
				for(int i=0;i<ui_RoomPlayers.Length;i++)
				{
					ui_RoomPlayers[i].flag.SetActive(false);
				}
				break;
			case TNetGameMode.TeamMode:
				if(TNet.TNManager.isHosting || (room!=null && !room.IsMineReadyToStart()))
				{
					but_TeamColor.SetActive(true);
				}
				for(int i=0;i<ui_RoomPlayers.Length;i++)
				{
					if(ui_RoomPlayers[i].showCar!=null)
					{
						ui_RoomPlayers[i].flag.SetActive(true);
					}
				}
				break;
			}
		}

		/// <summary>
		/// 房间玩家数据处理。
		/// </summary>
		private void onSyncRoomPlayerDataHandler(TNetRoomPlayer rp)
		{
			UITNetRoomPlayer uiRP=getUINetRoomPlayerBySlot(rp.slot);
			// A player is the host when the owner of its network object is the host of that
			// object's channel.
			bool isHosting=rp.tno.ownerID==TNet.TNManager.GetHost(rp.tno.channelID).id;
			bool isMine=rp.tno.isMine;
			bool isTeamMode=TNetRoomManager.GameMode==TNetGameMode.TeamMode;

			if(uiRP!=null)
			{
				uiRP.Setup(isHosting,isMine,isTeamMode,rp.tno.owner.name,rp.teamColor,rp.selectCarID,rp.isReadyToStart);
			}

			// Only the local player's data updates the team button sprite and the ready buttons.
			if(isMine)
			{
				uibut_TeamColor.normalSprite=(rp.teamColor==TNetTeamColor.Red?"but_team_red":"but_team_blue");
				// With no room attached, the countdown is treated as not started.
				bool isStartCountdown=room!=null?room.isStartCountdown:false;
				setReadyToStart(isHosting,isStartCountdown,rp.isReadyToStart);
			}
		}

		/// <summary>
		/// 房间玩家离开处理。
		/// </summary>
		private void onSyncRoomPlayerLeftHandler(byte slot)
		{
			UITNetRoomPlayer uiRP=getUINetRoomPlayerBySlot(slot);
			if(uiRP!=null)
			{
				uiRP.Reset();
			}
		}

		/// <summary>
		/// 开始倒计时处理。
		/// </summary>
		private void onStartCountdownHandler(int countdown)
		{
			// Once the countdown starts, every control and both menus are locked, and the first
			// value is shown straight away instead of waiting for the next tick.
			but_Exit.SetActive(false);
			but_StartGame.SetActive(false);
			but_ReadyToStart.SetActive(false);
			but_ReadyToCancel.SetActive(false);
			but_SelectCar.SetActive(false);
			but_TeamColor.SetActive(false);
			menu_GameMode.isEnabled=false;
			menu_GameScene.isEnabled=false;
			panel_Countdown.SetActive(true);
			onCountdownHandler(countdown);
		}

		/// <summary>
		/// 倒计时处理。
		/// </summary>
		private void onCountdownHandler(int countdown)
		{
			// Positive values show the number with the tick sound; zero or less shows "START" with
			// the start sound. Example: ticks 3, 2, 1, 0 show 3, 2, 1, START.
			lab_Countdown.text=countdown>0?countdown.ToString():"START";
			tween_Countdown.Play(true);
			Core.gbb.GetSoundManager.PlayEF(countdown>0?audio_Countdown:audio_Start);
		}

		/// <summary>
		/// 结束倒计时处理。
		/// </summary>
		private void onEndCountdownHandler()
		{

		}
		
		/// <summary>
		/// 断开连接并停止服务器。
		/// </summary>
		private void onExitButtonPressHandler(GameObject go,bool state)
		{
			if(!state && room!=null)
			{
				room.DisconnectAndStopServer();
			}
		}

		/// <summary>
		/// 开始游戏。
		/// </summary>
		private void onStartGameButtonPressHandler(GameObject go,bool state)
		{
			if(!state && room!=null)
			{
				room.StartCountdown();
			}
		}

		/// <summary>
		/// 准备开始游戏。
		/// </summary>
		private void onReadyToStartButtonPressHandler(GameObject go,bool state)
		{
			if(!state && room!=null)
			{
				room.SetMineRoomPlayerData(true);
			}
		}

		/// <summary>
		/// 取消准备开始游戏。
		/// </summary>
		private void onReadyToCancelButtonPressHandler(GameObject go,bool state)
		{
			if(!state && room!=null)
			{
				room.SetMineRoomPlayerData(false);
			}
		}

		/// <summary>
		/// 选择汽车。
		/// </summary>
		private void onSelectCarButtonPressHandler(GameObject go,bool state)
		{
			if(!state)
			{
				// The room screen is hidden rather than closed, and this screen is passed to the
				// car selection's Reset.
				myGameObject.SetActive(false);
				Core.gbb.GetUIManager.OpenUI<UITNetSelectCar>("TNetGame/UITNetSelectCar").Reset(this);
			}
		}

		/// <summary>
		/// 切换队伍颜色。
		/// </summary>
		private void onTeamColorButtonPressHandler(GameObject go,bool state)
		{
			if(!state && room!=null)
			{
				room.SetMineTeamColor();
			}
		}

		/// <summary>
		/// 菜单游戏模式点击项处理。
		/// </summary>
		private void onMenuGameModeClickItemHandler(MyMenuItem item)
		{
			item.parent.CloseMenu();
			if(room!=null)
			{
				// The item name is parsed as the mode byte, and the current scene is kept.
				room.SetGameModeAndSceneID(byte.Parse(item.name),TNetRoomManager.SceneID);
			}
		}

		/// <summary>
		/// 菜单游戏场景点击项处理。
		/// </summary>
		private void onMenuGameSceneClickItemHandler(MyMenuItem item)
		{
			item.parent.CloseMenu();
			if(room!=null)
			{
				// The item name is parsed as the scene ID, and the current mode is kept.
				room.SetGameModeAndSceneID((byte)TNetRoomManager.GameMode,byte.Parse(item.name));
			}
		}

		#endregion
	}
}
