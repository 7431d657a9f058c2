/*
 * Extends the lobby network manager to find lobby players by their connection and to spawn each
 * player's chosen car. On the server, OnLobbyServerCreateGamePlayer finds the lobby player for the
 * connection and reads its slot and selected car. It then places that car's LAN prefab at the map
 * manager's spawn point for the slot. OnLobbyServerSceneLoadedForPlayer copies the nickname to the
 * game player and marks it active. On a client disconnect, the LAN UIs are torn down and the lobby
 * scene is loaded.
 */
using Assets.Game.Scripts.LANGame.LANPlayer;
using Assets.Game.Scripts.LANGame.LANMap;
using Assets.Game.Scripts.Map;
using Assets.Game.Scripts.Moudel;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using ELROREL.Core;
using Assets.Game.Scripts.UI;

namespace Assets.Game.Scripts.LANGame
{
	/// <summary>
	/// 局域网多人模式管理器
	/// </summary>
	[AddComponentMenu("Game/LANGame/LANNetwork")]
	public class LANNetwork : NetworkLobbyManager
	{
		private static LANNetwork _Instance;
		public static LANNetwork Instance{
			get{
				// The instance is cached from the network singleton on first use. It stays null if
				// that singleton is not a LANNetwork.
				if (_Instance == null && NetworkManager.singleton != null) {
					_Instance = NetworkManager.singleton as LANNetwork;
				}
				return _Instance;
			}
		}

		public LANDiscovery discovery;

		public int GetLobbyPlayerNumber(){
			int count = 0;
			// Empty slots are null, so this counts only the players who have joined.
			for (int i = 0; i < lobbySlots.Length; i++) {
				if (lobbySlots [i] != null) {
					count++;
				}
			}
			return count;
		}

		public LANLobbyPlayer GetLANLobbyPlayer(NetworkConnection connection){
			for (int i = 0; i < lobbySlots.Length; i++) {
				if (lobbySlots [i] != null && lobbySlots [i].connectionToClient == connection) {
					return lobbySlots [i] as LANLobbyPlayer;
				}
			}
			return null;
		}

		/// <summary>
		/// Because this override is empty, players being ready does not by itself start the base
		/// class's change to the play scene.
		/// </summary>
		public override void OnLobbyServerPlayersReady(){
		}
		
		public override GameObject OnLobbyServerCreateGamePlayer(NetworkConnection conn, short playerControllerId)
		{
			Debuger.Log ("[LANNetwork]: OnLobbyServerCreateGamePlayer");

			GameObject player = null;

			LANLobbyPlayer lobbyPlayer = GetLANLobbyPlayer (conn);
			// The lobby slot picks the spawn point, so slot 2 uses brushPlayerPoints[2]. With no
			// map manager, or with an out-of-range slot, a default BrushPoint is used.
			BrushPoint bp = LANMapManager.GetBrushPoint (lobbyPlayer.slot);
			player = (GameObject)Instantiate(GlobalRes.Instance.GetCarModel(lobbyPlayer.selectCarID).prefab_LAN, bp.position, Quaternion.Euler(bp.eulerAngles));
			
			return player;
		}
		
		public override bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer)
		{
			Debuger.Log ("[LANNetwork]: OnLobbyServerSceneLoadedForPlayer");

			LANLobbyPlayer lanLobbyPlayer = lobbyPlayer.GetComponent<LANLobbyPlayer>();
			LANPlayerObject lanPlayerObject = gamePlayer.GetComponent<LANPlayerObject>();
			lanPlayerObject.nickname = lanLobbyPlayer.nickname;
			lanPlayerObject.active = true;
			
			// Returning true tells the lobby manager to go on and use this game player for the
			// connection.
			return true;
		}

		public override void OnLobbyServerSceneChanged(string sceneName){
			Debuger.Log ("[LANNetwork]: OnLobbyServerSceneChanged");

			base.OnLobbyServerSceneChanged (sceneName);
		}

		public override void OnLobbyServerDisconnect (NetworkConnection conn)
		{
			Debuger.Log ("[LANNetwork]: OnLobbyServerDisconnect");

			base.OnLobbyServerDisconnect (conn);
		}

		public override void OnLobbyClientDisconnect(NetworkConnection conn){
			Debuger.Log ("[LANNetwork]: OnLobbyClientDisconnect");

			// The lobby flags are reset and the LAN lobby, game and result UIs are destroyed
			// before the base handler runs.
			LobbyMoudel.IsNeedLoadingPlayExit = false;
			LobbyMoudel.IsNeedRunUILogic = true;

			UILANLobby.DestroyUILANLobby ();
			UILANGame.DestroyUILANGame ();
			UILANResult.DestroyUILANResult ();

			base.OnLobbyClientDisconnect (conn);


			// After the base cleanup, the client goes back to the lobby scene and an alert is
			// shown.
			SceneManager.LoadScene ("lobby");
			gbb.GetUIManager.Alert().Show("Disconnect");
		}
	}
}
