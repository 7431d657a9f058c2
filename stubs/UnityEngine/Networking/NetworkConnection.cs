// Stand-in for the Unity networking library: a connection between a client and the server, and the frames they exchange.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// One end of a client-server link. On the server there is one per client (the host's own client has
    /// no socket: what is sent to it is handled at once in this process); on a client, the link to the server.
    /// </summary>
    public class NetworkConnection
    {
        internal bool isReady;

        internal TNet.Connection m_Wire;
        internal readonly List<NetworkIdentity> m_Owned = new List<NetworkIdentity>();

        internal void Open(TNet.Connection wire, string name)
        {
            m_Wire = wire;
            wire.onFrame = (w, frame) => NetMsg.s_Inbox.Enqueue(new KeyValuePair<NetworkConnection, byte[]>(this, frame));
            wire.onClose = w => NetMsg.s_Inbox.Enqueue(new KeyValuePair<NetworkConnection, byte[]>(this, null));
            wire.Start(name);
        }

        /// <summary>Sends one message: its type, then its arguments through the TNet stand-in's serializer.</summary>
        internal void Send(byte type, params object[] args)
        {
            if (m_Wire == null)
            {
                ClientScene.Handle(type, args);
                return;
            }
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8);
            w.Write(type);
            TNet.Serializer.WriteArgs(w, args);
            w.Flush();
            m_Wire.Send(ms.ToArray());
        }

        public void Disconnect()
        {
            if (m_Wire != null) m_Wire.Close();
        }
    }

    /// <summary>Message types, and the queue that the socket threads fill and the frame loop empties.</summary>
    internal static class NetMsg
    {
        // Client to server.
        public const byte AddPlayer = 1;       // playerControllerId
        public const byte Ready = 2;
        public const byte Command = 3;         // netId, behaviour index, method, args
        public const byte ClientTransform = 4; // netId, position, rotation, velocity, angular velocity
        // Server to client.
        public const byte Scene = 10;          // scene name
        public const byte Spawn = 11;          // netId, sceneId, assetId, position, rotation, is owner, SyncVar values
        public const byte Destroy = 12;        // netId
        public const byte SyncVars = 13;       // netId, behaviour index, values
        public const byte Rpc = 14;            // netId, behaviour index, method, args
        public const byte Transform = 15;      // as ClientTransform

        /// <summary>A null frame means the connection closed; an empty one that a client connected.</summary>
        public static readonly ConcurrentQueue<KeyValuePair<NetworkConnection, byte[]>> s_Inbox = new ConcurrentQueue<KeyValuePair<NetworkConnection, byte[]>>();

        public static uint Id(object o) { return System.Convert.ToUInt32(o); }
        public static int Index(object o) { return System.Convert.ToInt32(o); }
    }
}
