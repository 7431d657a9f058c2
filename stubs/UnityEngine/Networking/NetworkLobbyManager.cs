// Stand-in for the Unity networking library: the lobby (slots, a lobby player per client, then a game player per slot).
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        /// <summary>The lobby slot, set by the server.</summary>
        [SyncVar] public byte slot;
    }

    /// <summary>
    /// In the lobby scene each client gets a lobby player in a free slot. After ServerChangeScene(playScene),
    /// as each client reports the scene loaded, the server makes its game player (OnLobbyServerCreateGamePlayer)
    /// and spawns it on every peer, owned by that client.
    /// </summary>
    public class NetworkLobbyManager : NetworkManager
    {
        public int maxPlayers = 4;
        public int minPlayers;
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        /// <summary>Empty: the scene the host starts in.</summary>
        public string lobbyScene = "";
        public string playScene = "";

        [NonSerialized] public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];

        internal override void RegisterPrefabs()
        {
            if (lobbyPlayerPrefab != null) ClientScene.RegisterPrefab(lobbyPlayerPrefab.gameObject);
        }

        public override void OnStartServer()
        {
            lobbySlots = new NetworkLobbyPlayer[maxPlayers];
            if (string.IsNullOrEmpty(lobbyScene)) lobbyScene = SceneManager.GetActiveScene().name;
        }

        public override void OnServerConnect(NetworkConnection conn)
        {
            // Full, or the match has begun: the newcomer is turned away.
            if (NetworkServer.s_Connections.Count > maxPlayers || networkSceneName != lobbyScene) conn.Disconnect();
        }

        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (networkSceneName != lobbyScene || lobbyPlayerPrefab == null) return;
            for (int i = 0; i < lobbySlots.Length; i++)
            {
                if (lobbySlots[i] != null) continue;
                NetworkLobbyPlayer player = Instantiate(lobbyPlayerPrefab);
                player.slot = (byte)i;
                lobbySlots[i] = player;
                NetworkServer.Spawn(player.gameObject, conn);
                return;
            }
        }

        public override void OnServerDisconnect(NetworkConnection conn)
        {
            for (int i = 0; i < lobbySlots.Length; i++)
                if (lobbySlots[i] != null && lobbySlots[i].connectionToClient == conn) lobbySlots[i] = null;
            base.OnServerDisconnect(conn);
            OnLobbyServerDisconnect(conn);
        }

        public override void OnServerReady(NetworkConnection conn)
        {
            if (networkSceneName == lobbyScene) return;
            for (int i = 0; i < lobbySlots.Length; i++)
            {
                if (lobbySlots[i] == null || lobbySlots[i].connectionToClient != conn) continue;
                GameObject gamePlayer = OnLobbyServerCreateGamePlayer(conn, 0);
                if (gamePlayer != null && OnLobbyServerSceneLoadedForPlayer(lobbySlots[i].gameObject, gamePlayer))
                    NetworkServer.Spawn(gamePlayer, conn);
            }
        }

        public override void OnServerSceneChanged(string sceneName) { OnLobbyServerSceneChanged(sceneName); }

        public override void OnClientDisconnect(NetworkConnection conn)
        {
            OnLobbyClientDisconnect(conn);
            StopClient();
        }

        // ---- lobby callbacks

        /// <summary>Called when every lobby player is ready; nothing here sends ready, so it is not called.</summary>
        public virtual void OnLobbyServerPlayersReady() { ServerChangeScene(playScene); }
        public virtual GameObject OnLobbyServerCreateGamePlayer(NetworkConnection conn, short playerControllerId) { return null; }
        public virtual bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer) { return true; }
        public virtual void OnLobbyServerSceneChanged(string sceneName) { }
        public virtual void OnLobbyServerDisconnect(NetworkConnection conn) { }
        public virtual void OnLobbyClientDisconnect(NetworkConnection conn) { }
    }
}
