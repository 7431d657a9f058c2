// Stand-in for the Unity networking library: NetworkIdentity, the network id of an object spawned on every peer.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.Networking
{
    public struct NetworkInstanceId
    {
        readonly uint m_Value;

        public NetworkInstanceId(uint value) { m_Value = value; }

        public uint Value { get { return m_Value; } }
    }

    public partial struct NetworkHash128
    {
        public bool IsValid() { return ToString() != new string('0', 32); }

        public override string ToString()
        {
            NetworkHash128 h = this;
            return Convert.ToHexString(MemoryMarshal.AsBytes(MemoryMarshal.CreateSpan(ref h, 1))).ToLowerInvariant();
        }

        public static NetworkHash128 Parse(string text)
        {
            NetworkHash128 h = default(NetworkHash128);
            byte[] b = Convert.FromHexString(text ?? "");
            b.AsSpan(0, Math.Min(16, b.Length)).CopyTo(MemoryMarshal.AsBytes(MemoryMarshal.CreateSpan(ref h, 1)));
            return h;
        }

        /// <summary>The id a registered prefab gets from its name, the same in every process.</summary>
        internal static NetworkHash128 FromName(string name)
        {
            return Parse(Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(name))));
        }
    }

    [DisallowMultipleComponent]
    public sealed class NetworkIdentity : MonoBehaviour
    {
        [SerializeField] bool m_LocalPlayerAuthority;
        [SerializeField] internal NetworkHash128 m_AssetId;
        [NonSerialized] internal uint m_NetId, m_SceneId;
        [NonSerialized] internal bool m_IsLocalPlayer, m_ClientStarted;
        [NonSerialized] internal NetworkConnection m_Owner;
        [NonSerialized] internal NetworkBehaviour[] m_Behaviours;

        /// <summary>Objects spawned in this process (on the host, shared by its server and its own client).</summary>
        internal static readonly Dictionary<uint, NetworkIdentity> s_Spawned = new Dictionary<uint, NetworkIdentity>();

        /// <summary>The owning client moves the object (its NetworkTransform), not the server.</summary>
        public bool localPlayerAuthority { get { return m_LocalPlayerAuthority; } set { m_LocalPlayerAuthority = value; } }
        public NetworkInstanceId netId { get { return new NetworkInstanceId(m_NetId); } }
        public bool isServer { get { return NetworkServer.active && m_NetId != 0; } }
        public bool isLocalPlayer { get { return m_IsLocalPlayer; } }
        public NetworkConnection connectionToClient { get { return m_Owner; } }

        internal void OnSpawned(uint netId)
        {
            m_NetId = netId;
            s_Spawned[netId] = this;
            m_Behaviours = GetComponents<NetworkBehaviour>();
            foreach (NetworkBehaviour b in m_Behaviours) b.m_Last = b.SyncValues();
            // Lobby players live on into the play scene.
            if (GetComponent<NetworkLobbyPlayer>() != null) DontDestroyOnLoad(gameObject);
        }

        internal object[] SyncState()
        {
            object[] s = new object[m_Behaviours.Length];
            for (int i = 0; i < s.Length; i++) s[i] = m_Behaviours[i].SyncValues();
            return s;
        }

        internal void SetSyncState(object[] s)
        {
            for (int i = 0; i < s.Length && i < m_Behaviours.Length; i++) m_Behaviours[i].SetSyncValues((object[])s[i]);
        }

        internal static NetworkIdentity Find(uint netId)
        {
            NetworkIdentity id;
            return s_Spawned.TryGetValue(netId, out id) && id != null ? id : null;
        }

        /// <summary>Spawned objects still alive (destroyed ones are dropped from the table).</summary>
        internal static List<NetworkIdentity> Alive()
        {
            List<NetworkIdentity> r = new List<NetworkIdentity>();
            List<uint> dead = new List<uint>();
            foreach (KeyValuePair<uint, NetworkIdentity> p in s_Spawned)
            {
                if (p.Value != null) r.Add(p.Value);
                else dead.Add(p.Key);
            }
            foreach (uint k in dead) s_Spawned.Remove(k);
            return r;
        }

        /// <summary>After a network scene load: numbers the scene's own objects in build order, the same on
        /// every peer. The server spawns them; a client keeps them inactive until the server's spawn arrives.</summary>
        internal static void PrepareSceneObjects(bool server)
        {
            uint n = 0;
            foreach (GameObject go in Engine.AllGameObjects())
            {
                NetworkIdentity id = go.GetComponent<NetworkIdentity>();
                if (id == null || id.m_NetId != 0 || go.m_Transform.root.gameObject.m_DontDestroy) continue;
                id.m_SceneId = ++n;
                if (server) NetworkServer.Spawn(go, null);
                else go.SetActive(false);
            }
        }

        internal static NetworkIdentity FindSceneObject(uint sceneId)
        {
            foreach (GameObject go in Engine.AllGameObjects())
            {
                NetworkIdentity id = go.GetComponent<NetworkIdentity>();
                if (id != null && id.m_NetId == 0 && id.m_SceneId == sceneId) return id;
            }
            return null;
        }

        /// <summary>Stopping: destroys the spawned objects that came from prefabs and forgets them all.</summary>
        internal static void Reset()
        {
            foreach (NetworkIdentity id in Alive())
                if (id.m_SceneId == 0) Destroy(id.gameObject);
            s_Spawned.Clear();
        }
    }
}
