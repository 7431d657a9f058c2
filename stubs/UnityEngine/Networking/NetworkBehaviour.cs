// Stand-in for the Unity networking library: NetworkBehaviour (SyncVars, Commands and ClientRpcs by reflection).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Base of networked scripts. With no code generator, a script sends its own Commands and ClientRpcs
    /// (a CallCmd_X / CallRpc_X method calling SendCommandInternal / SendRPCInternal with the method name);
    /// [SyncVar] fields are compared on the server every frame and sent to the clients when they change.
    /// </summary>
    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_SyncFields = new Dictionary<Type, FieldInfo[]>();

        [NonSerialized] NetworkIdentity m_Identity;
        [NonSerialized] internal object[] m_Last;

        public NetworkIdentity netIdentity { get { return m_Identity ?? (m_Identity = GetComponent<NetworkIdentity>()); } }
        public bool isServer { get { return netIdentity.isServer; } }
        public bool isLocalPlayer { get { return netIdentity.isLocalPlayer; } }
        public NetworkInstanceId netId { get { return netIdentity.netId; } }
        public NetworkConnection connectionToClient { get { return netIdentity.connectionToClient; } }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }

        /// <summary>Runs the [Command] method on the server (sent there from a client; at once on the host).</summary>
        protected void SendCommandInternal(string cmdName, params object[] args)
        {
            if (!NetworkClient.active || netIdentity.m_NetId == 0)
            {
                Debug.LogError("Command " + cmdName + " called on an object that is not spawned on a client.");
                return;
            }
            ClientScene.Send(NetMsg.Command, netIdentity.m_NetId, (byte)Array.IndexOf(netIdentity.m_Behaviours, this), cmdName, args);
        }

        /// <summary>Runs the [ClientRpc] method on every ready client, the host's own included.</summary>
        protected void SendRPCInternal(string rpcName, params object[] args)
        {
            if (!isServer)
            {
                Debug.LogError("RPC Function " + rpcName + " called on client.");
                return;
            }
            NetworkServer.SendToReady(NetMsg.Rpc, null, netIdentity.m_NetId, (byte)Array.IndexOf(netIdentity.m_Behaviours, this), rpcName, args);
        }

        internal void InvokeRemote(string name, Type attribute, object[] args)
        {
            MethodInfo m = GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null || !m.IsDefined(attribute, true))
            {
                Debug.LogError("No " + attribute.Name.Replace("Attribute", "") + " " + name + " on " + GetType().Name);
                return;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] call = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) call[i] = TNet.Serializer.ConvertTo(args != null && i < args.Length ? args[i] : null, ps[i].ParameterType);
            m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, call, null);
        }

        FieldInfo[] SyncFields()
        {
            lock (s_SyncFields)
            {
                FieldInfo[] f;
                if (s_SyncFields.TryGetValue(GetType(), out f)) return f;
                List<FieldInfo> r = new List<FieldInfo>();
                for (Type t = GetType(); t != typeof(NetworkBehaviour); t = t.BaseType)
                    r.InsertRange(0, Array.FindAll(t.GetFields(Fields), x => x.IsDefined(typeof(SyncVarAttribute), false)));
                return s_SyncFields[GetType()] = r.ToArray();
            }
        }

        internal object[] SyncValues()
        {
            FieldInfo[] f = SyncFields();
            object[] v = new object[f.Length];
            for (int i = 0; i < f.Length; i++) v[i] = f[i].GetValue(this);
            return v;
        }

        internal void SetSyncValues(object[] v)
        {
            FieldInfo[] f = SyncFields();
            for (int i = 0; i < f.Length && i < v.Length; i++) f[i].SetValue(this, TNet.Serializer.ConvertTo(v[i], f[i].FieldType));
            m_Last = v;
        }

        /// <summary>Server: the SyncVar values when they differ from the last ones sent, else null.</summary>
        internal object[] Changed()
        {
            object[] v = SyncValues();
            bool same = m_Last != null && m_Last.Length == v.Length;
            for (int i = 0; same && i < v.Length; i++) same = Equals(v[i], m_Last[i]);
            if (same) return null;
            m_Last = v;
            return v;
        }
    }
}
