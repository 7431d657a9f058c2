// Stand-in for the Unity networking library: the client side (connecting, registered prefabs, spawn and RPC messages).
using System.Collections.Generic;
using System.Net;

namespace UnityEngine.Networking
{
    public partial class ClientScene
    {
        /// <summary>A client's link to the server; null on the host, whose client is the server's own.</summary>
        internal static NetworkConnection s_Connection;

        /// <summary>Makes a prefab spawnable: it gets an asset id (from its name, the same in every process).</summary>
        public static void RegisterPrefab(GameObject prefab)
        {
            NetworkIdentity id = prefab == null ? null : prefab.GetComponent<NetworkIdentity>();
            if (id == null)
            {
                Debug.LogError("Could not register '" + (prefab == null ? "null" : prefab.name) + "' since it contains no NetworkIdentity component");
                return;
            }
            // When the prefab's asset id is not yet set, this stub derives it from the prefab's
            // name, so two prefabs with one name share an id; in Unity the id comes from the
            // prefab asset's GUID in the editor.
            if (!id.m_AssetId.IsValid()) id.m_AssetId = NetworkHash128.FromName(prefab.name);
            s_Prefabs[id.m_AssetId] = prefab;
        }

        internal static void Connect(IPEndPoint server)
        {
            NetworkConnection conn = new NetworkConnection();
            s_Connection = conn;
            TNet.Connection wire = TNet.Connection.Open(server, 3000);
            if (wire == null)
            {
                NetMsg.s_Inbox.Enqueue(new KeyValuePair<NetworkConnection, byte[]>(conn, null));
                return;
            }
            NetMsg.s_Inbox.Enqueue(new KeyValuePair<NetworkConnection, byte[]>(conn, new byte[0]));
            conn.Open(wire, "UNet client");
        }

        /// <summary>To the server: over the socket, or on the host straight to its own server.</summary>
        internal static void Send(byte type, params object[] args)
        {
            if (NetworkServer.active)
            {
                if (NetworkServer.s_LocalConnection != null) NetworkServer.Handle(NetworkServer.s_LocalConnection, type, args);
            }
            else if (s_Connection != null)
            {
                s_Connection.Send(type, args);
            }
        }

        internal static void Handle(byte type, object[] a)
        {
            // The host's client shares the server's objects: their SyncVars and poses are already set.
            bool host = NetworkServer.active;
            NetworkIdentity id = type == NetMsg.Scene ? null : NetworkIdentity.Find(NetMsg.Id(a[0]));
            switch (type)
            {
                case NetMsg.Scene:
                    if (!host) NetworkManager.singleton.ClientChangeScene((string)a[0]);
                    break;
                case NetMsg.Spawn:
                    OnSpawn(id, a, host);
                    break;
                case NetMsg.Destroy:
                    if (id == null) break;
                    NetworkIdentity.s_Spawned.Remove(id.m_NetId);
                    Object.Destroy(id.gameObject);
                    break;
                case NetMsg.SyncVars:
                    if (id != null && !host) id.m_Behaviours[NetMsg.Index(a[1])].SetSyncValues((object[])a[2]);
                    break;
                case NetMsg.Rpc:
                    if (id != null) id.m_Behaviours[NetMsg.Index(a[1])].InvokeRemote((string)a[2], typeof(ClientRpcAttribute), (object[])a[3]);
                    break;
                case NetMsg.Transform:
                    NetworkTransform nt = id == null || host ? null : id.GetComponent<NetworkTransform>();
                    if (nt != null && !nt.HasAuthority) nt.Apply(a);
                    break;
            }
        }

        static void OnSpawn(NetworkIdentity id, object[] a, bool host)
        {
            if (id == null)
            {
                uint sceneId = NetMsg.Id(a[1]);
                GameObject prefab;
                if (sceneId != 0)
                {
                    id = NetworkIdentity.FindSceneObject(sceneId);
                    if (id == null) return;
                    id.gameObject.SetActive(true);
                }
                else if (s_Prefabs.TryGetValue(NetworkHash128.Parse((string)a[2]), out prefab))
                {
                    id = ((GameObject)Object.Instantiate(prefab, (Vector3)a[3], (Quaternion)a[4])).GetComponent<NetworkIdentity>();
                }
                else
                {
                    Debug.LogError("Failed to spawn server object, assetId=" + a[2] + " netId=" + a[0]);
                    return;
                }
                id.OnSpawned(NetMsg.Id(a[0]));
            }
            if (!host) id.SetSyncState((object[])a[6]);
            if (id.m_ClientStarted) return;
            id.m_ClientStarted = true;
            id.m_IsLocalPlayer = (bool)a[5];
            foreach (NetworkBehaviour b in id.m_Behaviours) Call(b, b.OnStartClient);
            if (id.m_IsLocalPlayer)
                foreach (NetworkBehaviour b in id.m_Behaviours) Call(b, b.OnStartLocalPlayer);
        }

        internal static void Call(NetworkBehaviour b, System.Action callback)
        {
            try { callback(); }
            catch (System.Exception e) { Debug.LogException(e, b); }
        }

        internal static void Shutdown()
        {
            NetworkConnection conn = s_Connection;
            s_Connection = null;
            if (conn != null) conn.Disconnect();
        }
    }
}
