// Stand-in for the Unity networking library: NetworkManager (host, client, network scene changes, the message loop).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Starts and stops the server and the client over TCP on 127.0.0.1 and handles their messages once a
    /// frame. The virtual On... methods are the callbacks a subclass overrides.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public static string networkSceneName = "";

        /// <summary>Set while this peer loads a network scene; messages wait until it is loaded.</summary>
        static bool s_Loading;

        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public List<GameObject> spawnPrefabs = new List<GameObject>();

        void Awake()
        {
            if (singleton != null && singleton != this)
            {
                // The manager kept from an earlier scene stays; the scene's new one goes.
                Destroy(gameObject);
                return;
            }
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public void StartHost()
        {
            if (!StartServer()) return;
            NetworkClient.active = true;
            OnClientConnect(NetworkServer.AddLocalClient());
        }

        bool StartServer()
        {
            Begin();
            if (!NetworkServer.Listen(networkPort)) return false;
            networkSceneName = SceneManager.GetActiveScene().name;
            OnStartServer();
            return true;
        }

        public void StartClient()
        {
            Begin();
            NetworkClient.active = true;
            IPAddress ip;
            if (!IPAddress.TryParse(networkAddress, out ip)) ip = IPAddress.Loopback;
            ClientScene.Connect(new IPEndPoint(ip, networkPort));
        }

        void Begin()
        {
            foreach (GameObject prefab in spawnPrefabs) ClientScene.RegisterPrefab(prefab);
            RegisterPrefabs();
            KeyValuePair<NetworkConnection, byte[]> e;
            while (NetMsg.s_Inbox.TryDequeue(out e)) { }
            s_Loading = false;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            Engine.AddTicker(this);
        }

        internal virtual void RegisterPrefabs() { }

        public void StopHost()
        {
            NetworkClient.active = false;
            NetworkServer.Shutdown();
            NetworkIdentity.Reset();
            s_Loading = false;
        }

        public void StopClient()
        {
            ClientScene.Shutdown();
            NetworkClient.active = false;
            if (!NetworkServer.active) NetworkIdentity.Reset();
            s_Loading = false;
        }

        /// <summary>Server: every peer loads the scene; each client reports ready once it has.</summary>
        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrEmpty(newSceneName))
            {
                Debug.LogError("ServerChangeScene empty scene name");
                return;
            }
            networkSceneName = newSceneName;
            s_Loading = true;
            NetworkServer.ChangeScene(newSceneName);
            SceneManager.LoadScene(newSceneName);
        }

        internal void ClientChangeScene(string newSceneName)
        {
            networkSceneName = newSceneName;
            s_Loading = true;
            SceneManager.LoadScene(newSceneName);
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            NetworkManager m = singleton;
            if (m == null || !s_Loading || scene.name != networkSceneName) return;
            s_Loading = false;
            NetworkIdentity.PrepareSceneObjects(NetworkServer.active);
            if (NetworkServer.active)
            {
                m.OnServerSceneChanged(scene.name);
                if (NetworkServer.s_LocalConnection != null) m.OnClientSceneChanged(NetworkServer.s_LocalConnection);
            }
            else if (ClientScene.s_Connection != null)
            {
                m.OnClientSceneChanged(ClientScene.s_Connection);
            }
        }

        // ---- the message loop, after Update each frame

        internal override bool EngineTick()
        {
            if (!NetworkServer.active && !NetworkClient.active) return false;
            NetworkServer.Accept(this);
            KeyValuePair<NetworkConnection, byte[]> e;
            while (!s_Loading && NetMsg.s_Inbox.TryDequeue(out e))
            {
                try { Dispatch(e.Key, e.Value); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
            if (s_Loading) return true;
            if (NetworkServer.active) NetworkServer.Update();
            foreach (NetworkIdentity id in NetworkIdentity.Alive())
                foreach (NetworkBehaviour b in id.m_Behaviours)
                    if (b is NetworkTransform && b != null) ((NetworkTransform)b).Tick();
            return true;
        }

        void Dispatch(NetworkConnection conn, byte[] frame)
        {
            bool toServer = conn == ClientScene.s_Connection;
            if (!toServer && !NetworkServer.s_Connections.Contains(conn)) return;
            if (frame == null)
            {
                if (toServer) OnClientDisconnect(conn);
                else
                {
                    NetworkServer.s_Connections.Remove(conn);
                    OnServerDisconnect(conn);
                }
                return;
            }
            if (frame.Length == 0)
            {
                OnClientConnect(conn);
                return;
            }
            BinaryReader r = TNet.FrameReader.Open(frame);
            byte type = r.ReadByte();
            object[] args = TNet.Serializer.ReadArgs(r);
            if (toServer) ClientScene.Handle(type, args);
            else NetworkServer.Handle(conn, type, args);
        }

        internal override void EngineDestroy()
        {
            base.EngineDestroy();
            if (singleton != this) return;
            if (NetworkServer.active) StopHost();
            else StopClient();
            singleton = null;
        }

        // ---- callbacks

        public virtual void OnStartServer() { }
        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }
        public virtual void OnServerReady(NetworkConnection conn) { }
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }
        public virtual void OnServerSceneChanged(string sceneName) { }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            ClientScene.Send(NetMsg.Ready);
            ClientScene.Send(NetMsg.AddPlayer, (short)0);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }
        public virtual void OnClientSceneChanged(NetworkConnection conn) { ClientScene.Send(NetMsg.Ready); }
    }
}
