/*
 * Runs the pre-game room over TNet: the host picks game mode and scene, checks that enough players
 * are ready, runs a short countdown, and then every peer moves to the map's game channel. Host
 * actions follow one pattern: the RFC method is applied locally, then tno.Send sends the same RFC
 * to Target.Others, so every peer runs the same code. Room state lives in static fields
 * (RoomPlayers, GameMode, SceneID) plus myInstance, which new room player objects reach through
 * RCC_CreateRoomPlayer. UI code follows the room through the on* delegates, and Awake opens the
 * room UI and hands it this manager.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using TNet;
using Debuger = ELROREL.Core.Debuger;
using Enumeration = Assets.Game.Scripts.TNetGame.Enumeration;
using Map = Assets.Game.Scripts.Map;
using Data = Assets.Game.Scripts.Data;
using Model = Assets.Game.Scripts.Model;
using Room = Assets.Game.Scripts.TNetGame.Room;
using UI = Assets.Game.Scripts.UI.TNetGame;

namespace Assets.Game.Scripts.TNetGame
{
	// Inside the namespace, so that Assets.Game.Scripts.Player and .UI do not hide them.
	using Player = TNet.Player;
	using UI = Assets.Game.Scripts.UI.TNetGame;

	/// <summary>
	/// TNetRoomManager
	/// </summary>
	[AddComponentMenu("Game/TNetGame/TNetRoomManager")]
	[RequireComponent(typeof(TNObject))]
	public class TNetRoomManager : TNBehaviour
	{
		#region Public Var
		/// <summary>
		/// 房间玩家
		/// </summary>
		public static TNet.List<Room.TNetRoomPlayer> RoomPlayers = new TNet.List<Room.TNetRoomPlayer>();
		
		/// <summary>
		/// 游戏模式
		/// </summary>
		public static Enumeration.TNetGameMode GameMode = Enumeration.TNetGameMode.MeleeMode;
		
		/// <summary>
		/// 场景ID
		/// </summary>
		public static byte SceneID = 2;
		
		/// <summary>
		/// 是否开始倒计时
		/// </summary>
		public bool isStartCountdown = false;
		
		/// <summary>
		/// 是否开始游戏
		/// </summary>
		public bool isStartGame = false;
		#endregion
		
		#region Private Static Var
		/// <summary>
		/// 实例
		/// </summary>
		protected static TNetRoomManager myInstance;
		#endregion

		#region Private Var
		/// <summary>
		/// 倒计时
		/// </summary>
		private int _countdown = 0;
		
		/// <summary>
		/// 倒计时间隔
		/// </summary>
		private float _countdownTimer = 0;
		#endregion
		
		/// <summary>
		/// OnAlert
		/// </summary>
		public System.Action<string> onAlert;
		
		/// <summary>
		/// OnDestroy
		/// </summary>
		public System.Action onDestroy;

		/// <summary>
		/// OnSyncRoomData
		/// </summary>
		public System.Action<byte, byte> onSyncRoomData;
		
		/// <summary>
		/// OnSyncRoomPlayerData
		/// </summary>
		public System.Action<Room.TNetRoomPlayer> onSyncRoomPlayerData;
		
		/// <summary>
		/// OnSyncRoomPlayerLeft
		/// </summary>
		public System.Action<byte> onSyncRoomPlayerLeft;
		
		/// <summary>
		/// OnStartCountdown
		/// </summary>
		public System.Action<int> onStartCountdown;
		
		/// <summary>
		/// OnCountdown
		/// </summary>
		public System.Action<int> onCountdown;
		
		/// <summary>
		/// OnEndCountdown
		/// </summary>
		public System.Action onEndCountdown;

		#region Unity Method
		/// <summary>
		/// Awake
		/// </summary>
		protected void Awake()
		{
			myInstance = this;
			
			// These static TNManager events are unsubscribed in OnDestroy; without that, a
			// destroyed manager would keep receiving them.
			TNManager.onError += OnError;
			TNManager.onDisconnect += OnDisconnect;
			TNManager.onPlayerJoin += OnPlayerJoin;
			TNManager.onRenamePlayer += OnRenamePlayer;

			ELROREL.Core.gbb.GetUIManager.SwitchScene().Play(UI.Panel_CurtainX.In);

			ELROREL.Core.gbb.GetUIManager.OpenUI<UI.UITNetRoom>("TNetGame/UITNetRoom").Reset(this);
		}
		
		/// <summary>
		/// Start
		/// </summary>
		/// <returns></returns>
		protected System.Collections.IEnumerator Start()
		{
			// Waits frame by frame until the channel join finishes, because the host check and
			// tno.Send below need channel membership.
			while(TNManager.isJoiningChannel)
				yield return null;

			// Acts only on the host (see SetGameModeAndSceneID) and pushes the current static mode
			// and scene to peers already in the room.
			SetGameModeAndSceneID((byte)TNetRoomManager.GameMode, SceneID);
			// Each peer, the host included, creates its own room player from the given prefab path
			// through RCC_CreateRoomPlayer.
			TNManager.Instantiate(tno.channelID, "RCC_CreateRoomPlayer", "TNetGame/roomplayer", false);
		}
		
		/// <summary>
		/// OnDestroy
		/// </summary>
		protected void OnDestroy()
		{
			TNManager.onError -= OnError;
			TNManager.onDisconnect -= OnDisconnect;
			TNManager.onPlayerJoin -= OnPlayerJoin;
			TNManager.onRenamePlayer -= OnRenamePlayer;

			if( onDestroy != null)
				onDestroy();
		}

		/// <summary>
		/// Update
		/// </summary>
		protected void Update()
		{
			// Only the host drives the countdown; peers only receive RFC_Countdown. Example:
			// RFC_StartCountdown sets 3, then after each second of deltaTime the host sends 2, 1
			// and 0, and on the fourth tick (-1) it sends RFC_EndCountdownAndEnterGame, about four
			// seconds after the start.
			if(TNManager.isHosting && TNManager.isInChannel && isStartCountdown && !isStartGame)
			{
				if(_countdownTimer >= 1)
				{
					_countdownTimer = 0;
					_countdown --;

					// 0 is still shown as a countdown value; only -1 ends the countdown.
					if(_countdown > -1)
					{
						RFC_Countdown(_countdown);
						tno.Send("RFC_Countdown", Target.Others, _countdown);
					}
					else
					{
						// Running it locally first sets isStartGame, so this branch does not run
						// again on later frames.
						RFC_EndCountdownAndEnterGame((byte)GameMode, SceneID);
						tno.Send("RFC_EndCountdownAndEnterGame", Target.Others, (byte)GameMode, SceneID);
					}
				}
				else
				{
					_countdownTimer += Time.deltaTime;
				}
			}
		}
		#endregion

		#region TNet Callback
		/// <summary>
		/// OnError
		/// </summary>
		/// <param name="msg">Message</param>
		protected void OnError(string msg)
		{
			Debuger.Log("[TNetRoomManager]:OnError:" + msg);

			if(onAlert != null)
				onAlert(msg);

			ELROREL.Core.gbb.GetUIManager.SwitchScene().Play(UI.Panel_CurtainX.In);
		}
		
		/// <summary>
		/// OnDisconnect
		/// </summary>
		protected void OnDisconnect()
		{
			Debuger.Log("[TNetRoomManager]:OnDisconnect");
			
			// The lobby scene loads only in the curtain animation's completion callback.
			ELROREL.Core.gbb.GetUIManager.SwitchScene().Play(UI.Panel_CurtainX.Out, delegate {
				SceneManager.LoadScene("tnet-lobby");
			});
		}
		
		/// <summary>
		/// OnPlayerJoin
		/// </summary>
		/// <param name="channelID">Channel I.d.</param>
		/// <param name="player">Player</param>
		protected void OnPlayerJoin(int channelID, Player player)
		{
			Debuger.Log("[TNetRoomManager]:OnPlayerJoin: player=" + player.id + " channelID=" + channelID);
			
			// Only the host answers joins: a player who arrives after the countdown has started is
			// kicked, and anyone else gets the current mode and scene sent to them alone.
			if(TNManager.isHosting)
			{
				if(isStartCountdown)
				{
					tno.Send("RFC_KickOutRoom", player, "The game has started");
				}
				else
				{
					tno.Send("RFC_SyncRoomData", player, (byte)TNetRoomManager.GameMode, TNetRoomManager.SceneID);
				}
			}
		}
		
		/// <summary>
		/// OnRenamePlayer
		/// </summary>
		/// <param name="player">Player</param>
		/// <param name="previous">昵称</param>
		protected void OnRenamePlayer(Player player, string previous)
		{
			Debuger.Log("[TNetRoomManager]:OnRenamePlayer: player=" + player.id + " previous=" + previous);
			
			// GetRoomPlayer returns null when no room player belongs to this player, and
			// RoomPlayerDataUpdate ignores null.
			RoomPlayerDataUpdate(GetRoomPlayer(player));
		}
		#endregion
		
		#region RFC
		[RFC] public void RFC_KickOutRoom(string message)
		{
			if(onAlert != null)
				onAlert(message);
			
			// Runs on the kicked peer: it disconnects, and it also stops a server if one is
			// running locally.
			DisconnectAndStopServer();//断开连接并且关闭服务器
		}
		
		[RFC] public void RFC_SyncRoomData(byte gameMode, byte sceneID)
		{
			// The statics are overwritten before the callback, so listeners read the new values.
			TNetRoomManager.GameMode = (Enumeration.TNetGameMode)gameMode;
			TNetRoomManager.SceneID = sceneID;

			if(onSyncRoomData != null)
				onSyncRoomData(gameMode, sceneID);
		}
		
		[RFC] public void RFC_StartCountdown()
		{
			isStartCountdown = true;
			// Every peer starts at 3, so the first value shown is the same everywhere before the
			// host's first tick.
			_countdown = 3;
			_countdownTimer = 0;
			
			if(onStartCountdown != null) onStartCountdown(_countdown);
		}
		
		[RFC] public void RFC_Countdown(int countdown)
		{
			_countdown = countdown;
			
			if( onCountdown != null) onCountdown( _countdown);
		}
		
		[RFC] public void RFC_EndCountdownAndEnterGame(byte gameMode, byte sceneID)
		{
			isStartGame = true;
			TNetRoomManager.GameMode = (Enumeration.TNetGameMode)gameMode;
			TNetRoomManager.SceneID = sceneID;
			
			if(onEndCountdown != null)
				onEndCountdown();
			
			// joinGameChannel picks the map with the SceneID just set here.
			joinGameChannel();
		}
		#endregion
		
		#region RCC
		[RCC] public static GameObject RCC_CreateRoomPlayer(GameObject prefab)
		{
			// TNet calls this on each peer when the Instantiate in Start is replicated; it links
			// the new room player to the manager of this scene.
			GameObject go = UnityTools.Instantiate(prefab);
			Room.TNetRoomPlayer rp = go.GetComponent<Room.TNetRoomPlayer>();
			rp.room = myInstance;
			return rp.gameObject;
		}
		#endregion

		#region Private Method
		/// <summary>
		/// 加入游戏频道
		/// </summary>
		private void joinGameChannel()
		{
			ELROREL.Core.gbb.GetUIManager.SwitchScene().Play(UI.Panel_CurtainX.Out, delegate {
				// If SceneID has no map model, no channel is joined and nothing else happens after
				// the curtain.
				Model.MapModel mapModel = GlobalRes.Instance.GetMapModel(TNetRoomManager.SceneID);
				if(mapModel != null)
				{
					TNManager.JoinChannel(mapModel.channelID, mapModel.tnetSceneName, false, 4, null, true);
				}
			});
		}
		
		/// <summary>
		/// 开始倒计时
		/// </summary>
		private void startCountdown()
		{
			RFC_StartCountdown();
			tno.Send("RFC_StartCountdown", Target.Others);
		}
		
		/// <summary>
		/// 是否所有玩家可以开始
		/// </summary>
		private bool isAllPlayersReadyToStart()
		{
			Room.TNetRoomPlayer rp = null;
			// The host's own room player is skipped, so its ready flag never matters; any other
			// player who is not ready fails the check. An empty list returns true.
			for(int i = RoomPlayers.Count - 1; i >= 0; i --)
			{
				rp = RoomPlayers[i];
				if(rp.isReadyToStart == false && TNManager.GetHost(tno.channelID).id != rp.tno.ownerID)//忽略服务器
				{
					return false;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// 是否玩家都在同一阵营
		/// </summary>
		private bool isInOneTeam()
		{
			// Every player is compared with the first one's color; Red is only a fallback for an
			// empty list, which returns true. Example: Red, Blue, Red returns false, which lets
			// TeamMode start.
			Enumeration.TNetTeamColor teamColor = Enumeration.TNetTeamColor.Red;
			if(RoomPlayers.Count > 0)
			{
				teamColor = RoomPlayers[0].teamColor;
			}
			
			for(int i = RoomPlayers.Count - 1; i >= 0; i --)
			{
				if(RoomPlayers[i].teamColor != teamColor)
				{
					return false;
				}
			}
			
			return true;
		}
		#endregion
		
		#region Public Method
		/// <summary>
		/// 开始倒计时
		/// </summary>
		public void StartCountdown()
		{
			// Checks run in this order: the countdown must not already be running, there must be
			// at least two players, all must be ready, and in TeamMode there must be more than one
			// team. Each failure raises its own localized alert.
			if(TNManager.isHosting && TNManager.isInChannel && !isStartCountdown)
			{
				if(RoomPlayers.Count > 1)
				{
					if(isAllPlayersReadyToStart())
					{
						if(TNetRoomManager.GameMode == Enumeration.TNetGameMode.TeamMode)
						{
							if(!isInOneTeam())
							{
								startCountdown();
							}
							else
							{
								if(onAlert != null)
									onAlert(Data.LanguageHelper.Instance.GetString("ALL PLAYERS CAN`T IN THE SAME TEAM"));
							}
						}
						else
						{
							startCountdown();
						}
					}
					else
					{
						if(onAlert != null)
							onAlert(Data.LanguageHelper.Instance.GetString("OTHER PLAYER IS NOT READY"));
					}
				}
				else
				{
					if(onAlert != null)
						onAlert(Data.LanguageHelper.Instance.GetString("NOT ENOUGH PLAYERS"));
				}
			}
		}
		
		/// <summary>
		/// 设置游戏模式和SceneID
		/// </summary>
		public void SetGameModeAndSceneID(byte gameMode, byte sceneID)
		{
			// Peers cannot change mode or scene; the call does nothing unless this peer is hosting
			// and in the channel.
			if(TNManager.isHosting && TNManager.isInChannel)
			{
				RFC_SyncRoomData(gameMode, sceneID);
				tno.Send("RFC_SyncRoomData", Target.Others, gameMode, sceneID);
			}
		}
		
		/// <summary>
		/// 断开链接和关闭服务器
		/// </summary>
		public void DisconnectAndStopServer()
		{
			TNManager.Disconnect();
			
			if(TNServerInstance.isActive)
			{
				TNServerInstance.Stop();
			}
		}
		
		/// <summary>
		/// 设置本地房间玩家数据
		/// </summary>
		public void SetMineRoomPlayerData(byte teamColor, int selectCarID, bool isReadyToStart)
		{
			if(Room.TNetRoomPlayer.Mine != null)
				Room.TNetRoomPlayer.Mine.SetRoomPlayerData(teamColor, selectCarID, isReadyToStart);
		}
		/// <summary>
		/// Each single-value overload keeps the other two fields from Mine's current data.
		/// </summary>
		public void SetMineRoomPlayerData(byte teamColor)
		{
			if(Room.TNetRoomPlayer.Mine != null)
				Room.TNetRoomPlayer.Mine.SetRoomPlayerData(teamColor, Room.TNetRoomPlayer.Mine.selectCarID, Room.TNetRoomPlayer.Mine.isReadyToStart);
		}
		public void SetMineRoomPlayerData(int selectCarID)
		{
			if(Room.TNetRoomPlayer.Mine != null)
				Room.TNetRoomPlayer.Mine.SetRoomPlayerData((byte)Room.TNetRoomPlayer.Mine.teamColor, selectCarID, Room.TNetRoomPlayer.Mine.isReadyToStart);
		}
		public void SetMineRoomPlayerData(bool isReadyToStart)
		{
			if(Room.TNetRoomPlayer.Mine != null)
				Room.TNetRoomPlayer.Mine.SetRoomPlayerData((byte)Room.TNetRoomPlayer.Mine.teamColor, Room.TNetRoomPlayer.Mine.selectCarID, isReadyToStart);
		}
		
		/// <summary>
		/// 判断本地玩家是否已经准备完成
		/// </summary>
		public bool IsMineReadyToStart()
		{
			if(Room.TNetRoomPlayer.Mine != null)
				return Room.TNetRoomPlayer.Mine.isReadyToStart;
			
			return false;
		}
		
		/// <summary>
		/// 设置本地房间玩家队伍颜色
		/// </summary>
		public void SetMineTeamColor()
		{
			if(Room.TNetRoomPlayer.Mine != null)
			{
				// Toggles the team: a color whose byte value is 0 becomes Blue, any other becomes
				// Red, and the car and ready state are kept.
				Enumeration.TNetTeamColor teamColor = (byte)Room.TNetRoomPlayer.Mine.teamColor == 0 ? Enumeration.TNetTeamColor.Blue : Enumeration.TNetTeamColor.Red;
				Room.TNetRoomPlayer.Mine.SetRoomPlayerData((byte)teamColor, Room.TNetRoomPlayer.Mine.selectCarID, Room.TNetRoomPlayer.Mine.isReadyToStart);
			}
		}
		
		/// <summary>
		/// 房间玩家资料更新
		/// </summary>
		public void RoomPlayerDataUpdate(Room.TNetRoomPlayer rp)
		{
			if(onSyncRoomPlayerData != null && rp != null)
				onSyncRoomPlayerData(rp);
		}
		
		/// <summary>
		/// 房间玩家离开
		/// </summary>
		public void RoomPlayerLeft(byte slot)
		{
			if(onSyncRoomPlayerLeft != null)
				onSyncRoomPlayerLeft(slot);
		}
		#endregion
		
		#region Public Static Method
		/// <summary>
		/// 获取房间玩家
		/// </summary>
		public static Room.TNetRoomPlayer GetRoomPlayer(Player player)
		{
			// Matches on the owner ID of the room player's TNObject and returns null if none
			// match.
			for(int i = RoomPlayers.Count - 1; i >= 0; i --)
			{
				if(RoomPlayers[i].tno.ownerID == player.id)
				{
					return RoomPlayers[i];
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// 添加房间玩家
		/// </summary>
		public static void AddRoomPlayer(Room.TNetRoomPlayer player)
		{
			// Duplicates are ignored. Only the host assigns a slot, taking the lowest free number
			// from 1: slots 1, 2, 4 give 3; slots 2, 3 give 1; an empty list gives 1. On other
			// peers the slot is left unchanged.
			if(!RoomPlayers.Contains(player))
			{
				if(TNManager.isHosting)//服务器一样的寻找空闲的Slot
				{
					byte slot = 1;
					
					// The sort is needed because the gap search stops at the first slot that
					// doesn't match.
					RoomPlayers.Sort(CompareRoomPlayers);
					for(int i = 0, imax = RoomPlayers.Count; i < imax; i ++)
					{
						if(RoomPlayers[i].slot == slot)
						{
							slot ++;
						}
						else break;
					}
					
					player.slot = slot;
				}
				
				RoomPlayers.Add(player);
			}
		}
		
		/// <summary>
		/// 移除房间玩家
		/// </summary>
		public static void RemoveRoomPlayer(Room.TNetRoomPlayer player)
		{
			if(RoomPlayers.Contains(player))
			{
				RoomPlayers.Remove(player);
			}
		}
		
		/// <summary>
		/// Compares the room players by slot.
		/// </summary>
		/// <returns>The comparison result.</returns>
		/// <param name="a">The first room player.</param>
		/// <param name="b">The second room player.</param>
		public static int CompareRoomPlayers(Room.TNetRoomPlayer a, Room.TNetRoomPlayer b)
		{
			// Sorts in ascending slot order.
			if(a.slot > b.slot)	return 1;
			if(a.slot < b.slot)	return -1;
			return 0;
		}
		#endregion
	}
}
