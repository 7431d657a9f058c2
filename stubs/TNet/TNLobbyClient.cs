// Stand-in for the TNet networking library: TNLobbyClient, which keeps knownServers filled from the lobby.
using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

namespace TNet
{
    /// <summary>
    /// While enabled, asks the lobby on 127.0.0.1:remotePort for its list twice a second (starting that
    /// lobby in this process if none answers) and mirrors it into the static knownServers in Update,
    /// on the main thread; onChange runs after each change. remotePort defaults to the environment
    /// variable TNET_LOBBY_PORT, else 5129. The lobby is reached over TCP whatever the subclass.
    /// </summary>
    public class TNLobbyClient : MonoBehaviour
    {
        public const int DEFAULT_LOBBY_PORT = 5129;

        public static ServerList knownServers = new ServerList();
        public static Action onChange;

        /// <summary>True while a lobby answers.</summary>
        public static bool isActive { get { return s_linked; } }

        public int remotePort = DefaultPort();

        private static readonly object s_lock = new object();
        private static int s_users;
        private static int s_pollPort;
        private static Thread s_thread;
        private static volatile bool s_linked;
        private static LobbyServer.Record[] s_snapshot = new LobbyServer.Record[0];
        private static int s_snapshotVersion;
        private static int s_appliedVersion = -1;

        public static int DefaultPort()
        {
            string v = Environment.GetEnvironmentVariable("TNET_LOBBY_PORT");
            int port;
            if (!string.IsNullOrEmpty(v) && int.TryParse(v, out port) && port > 0 && port < 65536) return port;
            return DEFAULT_LOBBY_PORT;
        }

        protected virtual void OnEnable()
        {
            lock (s_lock)
            {
                s_users++;
                s_pollPort = remotePort;
                if (s_thread == null)
                {
                    s_thread = new Thread(PollLoop);
                    s_thread.IsBackground = true;
                    s_thread.Name = "TNet lobby client";
                    s_thread.Start();
                }
            }
        }

        protected virtual void OnDisable()
        {
            lock (s_lock)
            {
                s_users--;
                if (s_users <= 0)
                {
                    s_users = 0;
                    s_thread = null;
                    s_snapshot = new LobbyServer.Record[0];
                    s_snapshotVersion++;
                }
            }
            if (s_users == 0 && knownServers.list.Count > 0)
            {
                knownServers.list.Clear();
                if (onChange != null) onChange();
            }
        }

        protected virtual void Update()
        {
            LobbyServer.Record[] snapshot;
            int version;
            lock (s_lock)
            {
                snapshot = s_snapshot;
                version = s_snapshotVersion;
            }
            if (version == s_appliedVersion) return;
            s_appliedVersion = version;
            if (Merge(snapshot) && onChange != null) onChange();
        }

        /// <summary>Brings knownServers in line with the lobby's answer; true if anything changed.</summary>
        private static bool Merge(LobbyServer.Record[] snapshot)
        {
            bool changed = false;
            List<ServerList.Entry> list = knownServers.list;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (Array.FindIndex(snapshot, r => SameAddress(r, list[i])) < 0)
                {
                    list.RemoveAt(i);
                    changed = true;
                }
            }
            foreach (LobbyServer.Record r in snapshot)
            {
                ServerList.Entry entry = null;
                for (int i = 0; i < list.Count; i++)
                {
                    if (SameAddress(r, list[i]))
                    {
                        entry = list[i];
                        break;
                    }
                }
                if (entry == null)
                {
                    entry = new ServerList.Entry();
                    IPAddress ip;
                    if (!IPAddress.TryParse(r.address, out ip)) ip = IPAddress.Loopback;
                    entry.internalAddress = new IPEndPoint(ip, r.port);
                    entry.externalAddress = entry.internalAddress;
                    list.Add(entry);
                    changed = true;
                }
                if (entry.name != r.name || entry.playerCount != r.playerCount) changed = true;
                entry.name = r.name;
                entry.playerCount = r.playerCount;
            }
            return changed;
        }

        private static bool SameAddress(LobbyServer.Record r, ServerList.Entry e)
        {
            return e.internalAddress.Port == r.port && e.internalAddress.Address.ToString() == r.address;
        }

        private static void PollLoop()
        {
            Thread self = Thread.CurrentThread;
            Connection conn = null;
            int port = 0;
            while (true)
            {
                lock (s_lock)
                {
                    if (s_thread != self) break;
                    if (port != s_pollPort && conn != null)
                    {
                        conn.Close();
                        conn = null;
                    }
                    port = s_pollPort;
                }
                if (conn == null || conn.isClosed)
                {
                    s_linked = false;
                    conn = LobbyLink.Open(port);
                    if (conn == null)
                    {
                        Thread.Sleep(500);
                        continue;
                    }
                    conn.onFrame = OnLobbyFrame;
                    conn.Start("TNet lobby client");
                    s_linked = true;
                }
                conn.Send(new FrameWriter(Packet.LobbyRequest).ToArray());
                Thread.Sleep(500);
            }
            if (conn != null) conn.Close();
            s_linked = false;
        }

        private static void OnLobbyFrame(Connection conn, byte[] frame)
        {
            BinaryReader r = FrameReader.Open(frame);
            if (r.ReadByte() != Packet.LobbyList) return;
            LobbyServer.Record[] list = LobbyServer.ReadList(r);
            lock (s_lock)
            {
                if (s_thread == null) return;
                s_snapshot = list;
                s_snapshotVersion++;
            }
        }
    }

    /// <summary>The lobby client the hosting game checks for to pick a TCP server; same behaviour.</summary>
    public class TNTcpLobbyClient : TNLobbyClient
    {
    }
}
