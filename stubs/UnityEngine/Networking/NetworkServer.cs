// Stand-in for the Unity networking library: the server side (TCP on 127.0.0.1, spawning, SyncVars, Commands).
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine.Networking
{
    public partial class NetworkServer
    {
        static TcpListener s_Listener;
        static uint s_NextNetId;
        internal static NetworkConnection s_LocalConnection;
        internal static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();

        internal static bool Listen(int port)
        {
            try
            {
                s_Listener = new TcpListener(IPAddress.Loopback, port);
                s_Listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("StartServer listen failed on port " + port + ": " + e.Message);
                s_Listener = null;
                return false;
            }
            active = true;
            return true;
        }

        /// <summary>The host's own client: a connection with no socket.</summary>
        internal static NetworkConnection AddLocalClient()
        {
            s_LocalConnection = new NetworkConnection();
            s_Connections.Add(s_LocalConnection);
            return s_LocalConnection;
        }

        internal static void Accept(NetworkManager manager)
        {
            while (s_Listener != null && s_Listener.Pending())
            {
                TcpClient c = s_Listener.AcceptTcpClient();
                NetworkConnection conn = new NetworkConnection();
                s_Connections.Add(conn);
                conn.Open(new TNet.Connection(c), "UNet server");
                manager.OnServerConnect(conn);
            }
        }

        internal static void Handle(NetworkConnection conn, byte type, object[] a)
        {
            NetworkIdentity id = type == NetMsg.Command || type == NetMsg.ClientTransform ? NetworkIdentity.Find(NetMsg.Id(a[0])) : null;
            switch (type)
            {
                case NetMsg.AddPlayer:
                    NetworkManager.singleton.OnServerAddPlayer(conn, System.Convert.ToInt16(a[0]));
                    break;
                case NetMsg.Ready:
                    conn.isReady = true;
                    foreach (NetworkIdentity s in NetworkIdentity.Alive()) SendSpawn(conn, s);
                    NetworkManager.singleton.OnServerReady(conn);
                    break;
                case NetMsg.Command:
                    if (id == null || id.m_Owner != conn)
                    {
                        Debug.LogWarning("Command " + a[2] + " for an object without authority.");
                        break;
                    }
                    id.m_Behaviours[NetMsg.Index(a[1])].InvokeRemote((string)a[2], typeof(CommandAttribute), (object[])a[3]);
                    break;
                case NetMsg.ClientTransform:
                    NetworkTransform nt = id == null || id.m_Owner != conn ? null : id.GetComponent<NetworkTransform>();
                    if (nt == null) break;
                    nt.Apply(a);
                    SendToReady(NetMsg.Transform, conn, a);
                    break;
            }
        }

        /// <summary>Spawns a live object on every ready client; 'owner' is the client whose player it is, or null.</summary>
        internal static void Spawn(GameObject go, NetworkConnection owner)
        {
            NetworkIdentity id = go.GetComponent<NetworkIdentity>();
            if (id == null)
            {
                Debug.LogError("SpawnObject " + go + " has no NetworkIdentity. Please add a NetworkIdentity to " + go);
                return;
            }
            id.m_Owner = owner;
            if (owner != null) owner.m_Owned.Add(id);
            id.OnSpawned(++s_NextNetId);
            foreach (NetworkBehaviour b in id.m_Behaviours) ClientScene.Call(b, b.OnStartServer);
            foreach (NetworkConnection conn in s_Connections.ToArray())
                if (conn.isReady) SendSpawn(conn, id);
        }

        static void SendSpawn(NetworkConnection conn, NetworkIdentity id)
        {
            Transform t = id.transform;
            conn.Send(NetMsg.Spawn, id.m_NetId, id.m_SceneId, id.m_AssetId.ToString(), t.position, t.rotation, conn == id.m_Owner, id.SyncState());
        }

        /// <summary>Destroys the object here and on every client.</summary>
        public static void Destroy(GameObject obj)
        {
            NetworkIdentity id = obj == null ? null : obj.GetComponent<NetworkIdentity>();
            if (id != null && id.m_NetId != 0 && active)
            {
                NetworkIdentity.s_Spawned.Remove(id.m_NetId);
                SendToReady(NetMsg.Destroy, null, id.m_NetId);
            }
            Object.Destroy(obj);
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            NetworkIdentity id = NetworkIdentity.Find(netId.Value);
            return id == null ? null : id.gameObject;
        }

        internal static void SendToReady(byte type, NetworkConnection except, params object[] args)
        {
            foreach (NetworkConnection conn in s_Connections.ToArray())
                if (conn.isReady && conn != except) conn.Send(type, args);
        }

        /// <summary>A network scene change: no client is ready until it has loaded the scene.</summary>
        internal static void ChangeScene(string sceneName)
        {
            foreach (NetworkConnection conn in s_Connections)
            {
                conn.isReady = false;
                if (conn != s_LocalConnection) conn.Send(NetMsg.Scene, sceneName);
            }
        }

        internal static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (NetworkIdentity id in conn.m_Owned)
                if (id != null) Destroy(id.gameObject);
            conn.m_Owned.Clear();
        }

        /// <summary>Once a frame: sends the SyncVars that changed.</summary>
        internal static void Update()
        {
            foreach (NetworkIdentity id in NetworkIdentity.Alive())
                for (int i = 0; i < id.m_Behaviours.Length; i++)
                {
                    object[] v = id.m_Behaviours[i] == null ? null : id.m_Behaviours[i].Changed();
                    if (v != null && v.Length > 0) SendToReady(NetMsg.SyncVars, null, id.m_NetId, (byte)i, v);
                }
        }

        internal static void Shutdown()
        {
            if (s_Listener != null) s_Listener.Stop();
            s_Listener = null;
            foreach (NetworkConnection conn in s_Connections.ToArray()) conn.Disconnect();
            s_Connections.Clear();
            s_LocalConnection = null;
            active = false;
        }
    }
}
