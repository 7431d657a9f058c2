/*
 * A lobby player that syncs its nickname and chosen car and shows them in the lobby slot matching
 * its slot number. When the local player starts, it sends its saved nickname and selected car to
 * the server through Cmd_SetData, and the SyncVars then reach every client. Update refills the
 * slot whenever the slot object, nickname or car differs from what was last shown. OnDestroy
 * empties the slot.
 */
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Game.Scripts.LANGame
{
	/// <summary>
	/// 局域网大厅玩家（每个客户端一个，显示在UILANLobby的对应位置）
	/// </summary>
	[AddComponentMenu("Game/LANGame/LANLobbyPlayer")]
	public class LANLobbyPlayer : NetworkLobbyPlayer
	{
		/// <summary>
		/// 昵称（本地玩家通过Cmd_SetData发给服务器，再同步给所有客户端）
		/// </summary>
		[SyncVar]
		public string nickname;
		/// <summary>
		/// 选择的车辆ID
		/// </summary>
		[SyncVar]
		public int selectCarID = -1;

		/// <summary>
		/// 正在显示这个玩家的大厅位置，和显示的数据
		/// </summary>
		private UILANLobbyPlayer _uiLANLobbyPlayer;
		private string _shownNickname;
		private int _shownCarID = -1;

		public override void OnStartLocalPlayer()
		{
			CallCmd_SetData (GameLocalDataHelper.Instance.data.nickname, BaseGameMode.GetSelectCarID ());
		}

		void Update()
		{
			// Fills the lobby slot once the data has arrived, and again when it changes or the
			// lobby screen is opened anew.
			if (nickname == null) {
				return;
			}
			UILANLobbyPlayer ui = UILANLobby.GetUILANLobbyPlayer (slot);
			// A null slot means the lobby screen is not open, so Update keeps returning until it
			// is. It also returns when nothing shown has changed.
			if (ui == null || (ui == _uiLANLobbyPlayer && nickname == _shownNickname && selectCarID == _shownCarID)) {
				return;
			}
			_uiLANLobbyPlayer = ui;
			_shownNickname = nickname;
			_shownCarID = selectCarID;
			ui.AddCar (selectCarID);
			ui.SetNickName (nickname, isLocalPlayer);
		}

		void OnDestroy()
		{
			if (_uiLANLobbyPlayer != null) {
				_uiLANLobbyPlayer.SetNull ();
			}
		}

		[Command]
		public void Cmd_SetData(string nickname, int selectCarID)
		{
			this.nickname = nickname;
			this.selectCarID = selectCarID;
		}

		public void CallCmd_SetData(string nickname, int selectCarID)
		{
			// Runs Cmd_SetData on the server, whose field changes are then synced out to all
			// clients.
			SendCommandInternal ("Cmd_SetData", nickname, selectCarID);
		}

		/// <summary>
		/// 退出大厅（所有客户端关闭大厅界面）
		/// </summary>
		[ClientRpc]
		public void Rpc_ExitLobby()
		{
			UILANLobby.DestroyUILANLobby ();
		}

		public void CallRpc_ExitLobby()
		{
			SendRPCInternal ("Rpc_ExitLobby");
		}
	}
}
