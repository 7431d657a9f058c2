// Stand-in for the TNet networking library: the lobby (list of game servers) on 127.0.0.1, and the links to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TNet
{
    /// <summary>
    /// A lobby on 127.0.0.1:port over TCP. Game servers keep a connection open and register
    /// (name, address, port, player count) on it; the entry goes when the connection closes. Lobby
    /// clients ask for the list. Whichever process first needs a lobby on a port and finds none starts
    /// it in-process (see LobbyLink), so any number of game instances on this machine share one list.
    /// </summary>
    internal sealed class LobbyServer
    {
        internal struct Record
        {
            public string name;
            public string address;
            public int port;
            public int playerCount;
        }

        private static readonly Dictionary<int, LobbyServer> s_running = new Dictionary<int, LobbyServer>();

        private readonly object _lock = new object();
        private readonly Dictionary<Connection, Record> _records = new Dictionary<Connection, Record>();
        private readonly System.Collections.Generic.List<Connection> _order = new System.Collections.Generic.List<Connection>();
        private TcpListener _listener;

        /// <summary>Starts a lobby on 127.0.0.1:port in this process unless one runs here already;
        /// false if the port is taken (e.g. by another process's lobby).</summary>
        public static bool TryStart(int port)
        {
            lock (s_running)
            {
                if (s_running.ContainsKey(port)) return true;
                LobbyServer lobby = new LobbyServer();
                try
                {
                    lobby._listener = new TcpListener(IPAddress.Loopback, port);
                    Connection.AllowRebind(lobby._listener.Server);
                    lobby._listener.Start();
                }
                catch (SocketException)
                {
                    return false;
                }
                s_running[port] = lobby;
                Thread t = new Thread(lobby.AcceptLoop);
                t.IsBackground = true;
                t.Name = "TNet lobby accept";
                t.Start();
                return true;
            }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Connection conn = new Connection(client);
                conn.onFrame = OnFrame;
                conn.onClose = OnClose;
                conn.Start("TNet lobby");
            }
        }

        private void OnClose(Connection conn)
        {
            lock (_lock)
            {
                _records.Remove(conn);
                _order.Remove(conn);
            }
        }

        private void OnFrame(Connection conn, byte[] frame)
        {
            try
            {
                BinaryReader r = FrameReader.Open(frame);
                byte type = r.ReadByte();
                if (type == Packet.LobbyRegister)
                {
                    Record rec = new Record();
                    rec.name = FrameReader.Str(r) ?? "";
                    rec.address = FrameReader.Str(r) ?? "127.0.0.1";
                    rec.port = r.ReadInt32();
                    rec.playerCount = r.ReadInt32();
                    lock (_lock)
                    {
                        if (!_records.ContainsKey(conn)) _order.Add(conn);
                        _records[conn] = rec;
                    }
                }
                else if (type == Packet.LobbyUnregister)
                {
                    OnClose(conn);
                }
                else if (type == Packet.LobbyRequest)
                {
                    FrameWriter f = new FrameWriter(Packet.LobbyList);
                    lock (_lock)
                    {
                        f.w.Write(_order.Count);
                        foreach (Connection c in _order)
                        {
                            Record rec = _records[c];
                            f.Str(rec.name);
                            f.Str(rec.address);
                            f.w.Write(rec.port);
                            f.w.Write(rec.playerCount);
                        }
                    }
                    conn.Send(f.ToArray());
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[TNet] lobby: bad frame: " + e.Message);
            }
        }

        internal static Record[] ReadList(BinaryReader r)
        {
            int n = r.ReadInt32();
            Record[] list = new Record[n];
            for (int i = 0; i < n; i++)
            {
                list[i].name = FrameReader.Str(r);
                list[i].address = FrameReader.Str(r);
                list[i].port = r.ReadInt32();
                list[i].playerCount = r.ReadInt32();
            }
            return list;
        }
    }

    internal static class LobbyLink
    {
        /// <summary>Connects to the lobby on 127.0.0.1:port; if there is none, starts one in this
        /// process and connects to it. Null if neither works.</summary>
        public static Connection Open(int port)
        {
            IPEndPoint ep = new IPEndPoint(IPAddress.Loopback, port);
            Connection c = Connection.Open(ep, 1000);
            if (c != null) return c;
            LobbyServer.TryStart(port);
            return Connection.Open(ep, 1000);
        }
    }

    /// <summary>Keeps a running game server listed in the lobby: registers it, re-registers after the
    /// name or the player count changes, and reconnects (or starts the lobby) when the link drops.</summary>
    internal sealed class LobbyRegistrar
    {
        private readonly int _lobbyPort;
        private readonly GameServer _server;
        private volatile bool _running = true;
        private Connection _conn;

        public LobbyRegistrar(int lobbyPort, GameServer server)
        {
            _lobbyPort = lobbyPort;
            _server = server;
            Thread t = new Thread(Loop);
            t.IsBackground = true;
            t.Name = "TNet lobby registrar";
            t.Start();
        }

        public void Stop()
        {
            _running = false;
            Connection c = _conn;
            if (c != null)
            {
                FrameWriter f = new FrameWriter(Packet.LobbyUnregister);
                c.Send(f.ToArray());
                // Closing right away could drop the unregister frame; closing the link removes the
                // entry anyway.
                c.Close();
            }
        }

        private void Loop()
        {
            string sentName = null;
            int sentCount = -1;
            while (_running)
            {
                if (_conn == null || _conn.isClosed)
                {
                    _conn = LobbyLink.Open(_lobbyPort);
                    sentName = null;
                    if (_conn == null)
                    {
                        Thread.Sleep(500);
                        continue;
                    }
                    _conn.Start("TNet lobby registrar");
                    if (!_running)
                    {
                        _conn.Close();
                        break;
                    }
                }
                string name = TNServerInstance.serverName;
                int count = _server.playerCount;
                if (name != sentName || count != sentCount)
                {
                    FrameWriter f = new FrameWriter(Packet.LobbyRegister);
                    f.Str(name);
                    f.Str("127.0.0.1");
                    f.w.Write(_server.port);
                    f.w.Write(count);
                    _conn.Send(f.ToArray());
                    sentName = name;
                    sentCount = count;
                }
                Thread.Sleep(100);
            }
        }
    }
}
