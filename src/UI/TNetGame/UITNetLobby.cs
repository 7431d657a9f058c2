/*
 * Shows the LAN rooms that TNLobbyClient has found as a grid of join buttons and keeps that grid
 * matched to the server list on every frame. Init subscribes the press handlers, Dispose removes
 * them, and Reset(lobby) must be called before the screen does anything: it stores the lobby
 * manager that Update and the create-room button rely on, and wires the lobby's alert and destroy
 * callbacks. Each button acts on release (state false), not on press.
 */
using UnityEngine;
using Assets.Game.Scripts.TNetGame;
using Assets.Game.Scripts.Data;
using TNet;
using ELROREL;
using Core = ELROREL.Core;

namespace Assets.Game.Scripts.UI.TNetGame
{
	/// <summary>
	/// 局域网对战游戏大厅界面。
	/// </summary>
	[AddComponentMenu("Game/UI/TNetGame/UITNetLobby")]
	public class UITNetLobby : UIBase
	{
		/// <summary>
		/// Static, so it outlives this screen: the welcome prompt opens automatically only on the
		/// first Reset in the running process.
		/// </summary>
		public static bool IsFirstOpen=true;

		/// <summary>
		/// Set by Reset(lobby); while null, Update skips the sync and the create-room button does
		/// nothing.
		/// </summary>
		public TNetLobbyManager lobby;

		public GameObject prefab_JoinRoomButton;

		public UIGrid grid;

		public UILabel lab_FindingRoom;

		public UILabel lab_CreateRoom;

		public UILabel lab_Tips;

		public UILabel lab_PromptLineA;

		public UILabel lab_PromptLineB;

		public UILabel lab_PromptLineC;

		public GameObject but_CreateRoom;

		public GameObject but_Exit;

		public GameObject but_Prompt;

		public GameObject but_PromptClose;

		public GameObject pan_Prompt;

		public UIPlayTween twe_PromptPlayTween;

		/// <summary>
		/// One entry per room currently shown; it is kept in step with the known server list by
		/// Update.
		/// </summary>
		public List<UITNetJoinRoomButton> joinRoomButtons=new List<UITNetJoinRoomButton>();


		#region MonoBehaviour Methond

		/// <summary>
		/// 更新。
		/// </summary>
		protected void Update()
		{
			// Until Reset(lobby) runs there is no lobby to pass to new buttons, so the sync waits.
			if(lobby==null)
			{
				return;
			}

			// The first pass refreshes or adds a button for each known server; the second drops
			// buttons whose entry has left the list. Example: servers A and B with buttons for A
			// and C refresh A, create B and delete C.
			List<ServerList.Entry> list = TNLobbyClient.knownServers.list;
			for(int i=list.Count-1;i>=0;i--)
			{
				if(!updateJoinRoomButton(list[i]))
				{
					createNewJoinRoomButton(list[i]);
				}
			}
			// Walks backwards because deleteJoinRoomButton removes from joinRoomButtons, and a
			// forward index would skip the item after each removal.
			for(int i=joinRoomButtons.Count-1;i>=0;i--)
			{
				if(!isInServerList(list,joinRoomButtons[i].entry))
				{
					deleteJoinRoomButton(joinRoomButtons[i]);
				}
			}
		}

		#endregion


		#region UIBase

		/// <summary>
		/// 初始化界面。
		/// </summary>
		public override void Init()
		{
			twe_PromptPlayTween.resetOnPlay=true;

			UIEventListener.Get(but_CreateRoom).onPress+=onCreateRoomButtonPressHandler;
			UIEventListener.Get(but_Exit).onPress+=onExitButtonPressHandler;
			UIEventListener.Get(but_Prompt).onPress+=onPromptButtonPressHandler;
			UIEventListener.Get(but_PromptClose).onPress+=onPromptCloseButtonPressHandler;
		}

		/// <summary>
		/// 重置界面
		/// </summary>
		public override void Reset()
		{
			// The game version is appended in brackets, giving text such as "<FINDING
			// ROOM>(V<version>)".
			lab_FindingRoom.text=LanguageHelper.Instance.GetString("FINDING ROOM")+"(V"+GlobalRes.Instance.Show_GameVersion+")";
			lab_CreateRoom.text=LanguageHelper.Instance.GetString("CREATE ROOM");
			lab_Tips.text=LanguageHelper.Instance.GetString("PLEASE STAY IN THE SAME WIFI WITH YOUR FRIENDS");

			lab_PromptLineA.text=LanguageHelper.Instance.GetString("WELCOME TO MULTIPLAYER");
			lab_PromptLineB.text=LanguageHelper.Instance.GetString("CONNECT TO THE SAME WIFI NETWORK AS YOUR FRIENDS");
			lab_PromptLineC.text=LanguageHelper.Instance.GetString("PUBLIC WIFI NETWORKS MAY HAVE DECREASED PERFORMANCE");

			// Clearing the flag straight after showing the panel means later opens start with the
			// prompt hidden; it can still be opened with the prompt button.
			pan_Prompt.SetActive(IsFirstOpen);
			if(IsFirstOpen)
			{
				IsFirstOpen=false;
			}
		}

		/// <summary>
		/// 重置界面。
		/// </summary>
		public void Reset(TNetLobbyManager lobby)
		{
			// The base Reset runs first so labels and the prompt are set before the lobby is
			// attached.
			Reset();

			this.lobby=lobby;
			// Plain assignment replaces any callback an earlier screen put on this lobby.
			lobby.onAlert=onAlertHandler;
			lobby.onDestroy=onDestroyHandler;
		}

		/// <summary>
		/// 回收资源
		/// </summary>
		public override void Dispose()
		{
			UIEventListener.Get(but_CreateRoom).onPress-=onCreateRoomButtonPressHandler;
			UIEventListener.Get(but_Exit).onPress-=onExitButtonPressHandler;
			UIEventListener.Get(but_Prompt).onPress-=onPromptButtonPressHandler;
			UIEventListener.Get(but_PromptClose).onPress-=onPromptCloseButtonPressHandler;
		}

		#endregion


		#region Methond

		/// <summary>
		/// 创建加入房间按钮。
		/// </summary>
		private void createNewJoinRoomButton(ServerList.Entry entry)
		{
			// The new button gets the lobby and its server entry before it is placed in the grid.
			UITNetJoinRoomButton uiJoinRoomBut=Instantiate(prefab_JoinRoomButton).GetComponent<UITNetJoinRoomButton>() as UITNetJoinRoomButton;
			uiJoinRoomBut.Reset(lobby,entry);
			grid.AddChild(uiJoinRoomBut.myTransform);
			// The scale is forced back to one after the grid parents the button, so it shows at
			// prefab size.
			uiJoinRoomBut.myTransform.localScale=Vector3.one;

			joinRoomButtons.Add(uiJoinRoomBut);
		}

		/// <summary>
		/// 删除加入房间按钮。
		/// </summary>
		private void deleteJoinRoomButton(UITNetJoinRoomButton button)
		{
			// Taken out of the grid before it is destroyed, then dropped from the list so Update
			// no longer visits it.
			grid.RemoveChild(button.myTransform);

			joinRoomButtons.Remove(button);
			Destroy(button.myGameObject);
		}

		/// <summary>
		/// 更新加入房间按钮。
		/// </summary>
		private bool updateJoinRoomButton(ServerList.Entry entry)
		{
			// A button counts as the same room when its internal address matches; the matched
			// button is re-initialised with the fresh entry, so its stored entry then equals the
			// list's current one.
			for(int i=joinRoomButtons.Count-1;i>=0;i--)
			{
				if(joinRoomButtons[i].entry.internalAddress==entry.internalAddress)
				{
					joinRoomButtons[i].Reset(lobby,entry);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 服务器入口是否在列表中。
		/// </summary>
		private bool isInServerList(List<ServerList.Entry> list,ServerList.Entry entry)
		{
			// Compares whole entries with Equals, unlike the address-only match used when
			// refreshing buttons.
			for(int i=list.Count-1;i>=0;i--)
			{
				if(list[i].Equals(entry))
				{
					return true;
				}
			}

			return false;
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
			// Closes this screen when the lobby reports it is being destroyed.
			Core.gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
		}

		/// <summary>
		/// 创建房间。
		/// </summary>
		private void onCreateRoomButtonPressHandler(GameObject go,bool state)
		{
			if(!state && lobby!=null)
			{
				lobby.CreateAndJoinRoom();
			}
		}

		/// <summary>
		/// 返回游戏主页面。
		/// </summary>
		private void onExitButtonPressHandler(GameObject go,bool state)
		{
			if(!state)
			{
				GameMode.BaseGameMode.LoadSceneBySelect(false);
			}
		}

		/// <summary>
		/// 提示。
		/// </summary>
		private void onPromptButtonPressHandler(GameObject go,bool state)
		{
			if(!state)
			{
				pan_Prompt.SetActive(true);
				// resetOnPlay was set in Init, so the prompt tween replays from its start each
				// time the panel opens.
				twe_PromptPlayTween.Play(true);
			}
		}

		/// <summary>
		/// 提示关闭。
		/// </summary>
		private void onPromptCloseButtonPressHandler(GameObject go,bool state)
		{
			if(!state)
			{
				pan_Prompt.SetActive(false);
			}
		}

		#endregion
	}
}
