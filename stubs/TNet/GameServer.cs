// Stand-in for the TNet networking library: the relay game server (players, channels, saved calls, objects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TNet
{
    /// <summary>
    /// A plain relay server on 127.0.0.1. Players join channels (first in is the host; when the host
    /// leaves, the longest-present player is the new one). Created objects and saved calls of a channel
    /// are replayed to players who join later; a leaver's objects are destroyed for everyone (or, if
    /// created persistent, handed to the host). A channel that is not persistent is dropped when empty.
    /// </summary>
    internal sealed class GameServer
    {
        private sealed class ServerPlayer
        {
            public int id;
            public string name = "Guest";
            public bool welcomed;
            public Connection conn;
            public ServerChannel channel;
        }

        private sealed class ServerObject
        {
            public uint id;
            public int owner;
            public bool persistent;
            public string rcc;
            public string path;
            public byte[] args;
        }

        private sealed class SavedCall
        {
            public uint objectID;
            public byte rfcID;
            public string rfcName;
            public byte[] frame;
        }

        private sealed class ServerChannel
        {
            public int id;
            public string level;
            public bool persistent;
            public int limit;
            public string password;
            public ServerPlayer host;
            public readonly System.Collections.Generic.List<ServerPlayer> players = new System.Collections.Generic.List<ServerPlayer>();
            public readonly System.Collections.Generic.List<ServerObject> objects = new System.Collections.Generic.List<ServerObject>();
            public readonly System.Collections.Generic.List<SavedCall> saved = new System.Collections.Generic.List<SavedCall>();
        }

        // Targets beyond the Target enum, used on the wire for calls sent to one player.
        internal const byte TARGET_PLAYER = 100;

        private readonly object _lock = new object();
        private readonly Dictionary<int, ServerPlayer> _players = new Dictionary<int, ServerPlayer>();
        private readonly Dictionary<int, ServerChannel> _channels = new Dictionary<int, ServerChannel>();
        private TcpListener _listener;
        private int _nextPlayerID = 1;
        private uint _nextObjectID = 0x01000000;
        private volatile bool _active;

        public int port { get; private set; }
        public bool isActive { get { return _active; } }

        /// <summary>Players who finished the handshake.</summary>
        public int playerCount
        {
            get
            {
                lock (_lock)
                {
                    int n = 0;
                    foreach (ServerPlayer p in _players.Values) if (p.welcomed) n++;
                    return n;
                }
            }
        }

        public bool Start(int tcpPort)
        {
            try
            {
                _listener = new TcpListener(IPAddress.Loopback, tcpPort);
                Connection.AllowRebind(_listener.Server);
                _listener.Start();
            }
            catch (SocketException)
            {
                _listener = null;
                return false;
            }
            port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _active = true;
            Thread t = new Thread(AcceptLoop);
            t.IsBackground = true;
            t.Name = "TNet server accept";
            t.Start();
            return true;
        }

        public void Stop()
        {
            if (!_active) return;
            _active = false;
            try { _listener.Stop(); } catch (Exception) { }
            Connection[] conns;
            lock (_lock)
            {
                conns = new Connection[_players.Count];
                int i = 0;
                foreach (ServerPlayer p in _players.Values) conns[i++] = p.conn;
            }
            foreach (Connection c in conns) c.Close();
            lock (_lock)
            {
                _players.Clear();
                _channels.Clear();
            }
        }

        private void AcceptLoop()
        {
            while (_active)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    break;
                }
                Connection conn = new Connection(client);
                ServerPlayer p = new ServerPlayer();
                conn.tag = p;
                p.conn = conn;
                lock (_lock)
                {
                    if (!_active)
                    {
                        conn.Close();
                        break;
                    }
                    p.id = _nextPlayerID++;
                    _players[p.id] = p;
                }
                conn.onFrame = OnFrame;
                conn.onClose = OnClose;
                conn.Start("TNet server #" + p.id);
            }
        }

        private void OnClose(Connection conn)
        {
            ServerPlayer p = (ServerPlayer)conn.tag;
            lock (_lock)
            {
                if (!_players.Remove(p.id)) return;
                LeaveChannel(p, false);
            }
        }

        private void OnFrame(Connection conn, byte[] frame)
        {
            ServerPlayer p = (ServerPlayer)conn.tag;
            try
            {
                lock (_lock)
                {
                    if (!_active || !_players.ContainsKey(p.id)) return;
                    Handle(p, frame);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[TNet] server: bad frame from player " + p.id + ": " + e.Message);
            }
        }

        private void Handle(ServerPlayer p, byte[] frame)
        {
            BinaryReader r = FrameReader.Open(frame);
            byte type = r.ReadByte();
            if (type == Packet.Hello)
            {
                p.name = FrameReader.Str(r) ?? "Guest";
                p.welcomed = true;
                FrameWriter f = new FrameWriter(Packet.Welcome);
                f.w.Write(p.id);
                f.Str(p.name);
                p.conn.Send(f.ToArray());
                return;
            }
            if (!p.welcomed) return;

            switch (type)
            {
                case Packet.Ping:
                {
                    FrameWriter f = new FrameWriter(Packet.Pong);
                    f.w.Write(r.ReadInt64());
                    p.conn.Send(f.ToArray());
                    break;
                }
                case Packet.Rename:
                {
                    p.name = FrameReader.Str(r) ?? "Guest";
                    if (p.channel != null)
                    {
                        FrameWriter f = new FrameWriter(Packet.Renamed);
                        f.w.Write(p.id);
                        f.Str(p.name);
                        SendToChannel(p.channel, f.ToArray(), p);
                    }
                    break;
                }
                case Packet.Join:
                {
                    int channelID = r.ReadInt32();
                    string level = FrameReader.Str(r);
                    bool persistent = r.ReadBoolean();
                    int limit = r.ReadInt32();
                    string password = FrameReader.Str(r);
                    JoinChannel(p, channelID, level, persistent, limit, password);
                    break;
                }
                case Packet.Leave:
                {
                    LeaveChannel(p, true);
                    break;
                }
                case Packet.Create:
                {
                    r.ReadInt32(); // the channel named by the caller; the player's own channel is used
                    bool persistent = r.ReadBoolean();
                    string rcc = FrameReader.Str(r);
                    string path = FrameReader.Str(r);
                    byte[] args = FrameReader.Rest(r);
                    ServerChannel ch = p.channel;
                    if (ch == null) return;
                    ServerObject obj = new ServerObject();
                    obj.id = _nextObjectID++;
                    obj.owner = p.id;
                    obj.persistent = persistent;
                    obj.rcc = rcc;
                    obj.path = path;
                    obj.args = args;
                    ch.objects.Add(obj);
                    SendToChannel(ch, CreatedFrame(ch, obj), null);
                    break;
                }
                case Packet.Destroy:
                {
                    uint id = r.ReadUInt32();
                    ServerChannel ch = p.channel;
                    if (ch == null) return;
                    ServerObject obj = ch.objects.Find(o => o.id == id);
                    if (obj == null) return;
                    DestroyObject(ch, obj);
                    break;
                }
                case Packet.Forward:
                {
                    uint objectID = r.ReadUInt32();
                    byte rfcID = r.ReadByte();
                    string rfcName = FrameReader.Str(r);
                    byte target = r.ReadByte();
                    int playerID = r.ReadInt32();
                    byte[] args = FrameReader.Rest(r);
                    Forward(p, objectID, rfcID, rfcName, target, playerID, args);
                    break;
                }
            }
        }

        private void Forward(ServerPlayer sender, uint objectID, byte rfcID, string rfcName, byte target, int playerID, byte[] args)
        {
            FrameWriter f = new FrameWriter(Packet.Call);
            f.w.Write(objectID);
            f.w.Write(rfcID);
            f.Str(rfcName);
            f.w.Write(args);
            byte[] frame = f.ToArray();

            if (target == TARGET_PLAYER)
            {
                ServerPlayer to;
                if (_players.TryGetValue(playerID, out to) && to.welcomed) to.conn.Send(frame);
                return;
            }

            ServerChannel ch = sender.channel;
            if (ch == null) return;

            switch ((Target)target)
            {
                case Target.All:
                    SendToChannel(ch, frame, null);
                    break;
                case Target.AllSaved:
                    Save(ch, objectID, rfcID, rfcName, frame);
                    SendToChannel(ch, frame, null);
                    break;
                case Target.Others:
                    SendToChannel(ch, frame, sender);
                    break;
                case Target.OthersSaved:
                    Save(ch, objectID, rfcID, rfcName, frame);
                    SendToChannel(ch, frame, sender);
                    break;
                case Target.Host:
                    if (ch.host != null) ch.host.conn.Send(frame);
                    break;
            }
        }

        /// <summary>One saved call per object and function: a newer one replaces the older.</summary>
        private static void Save(ServerChannel ch, uint objectID, byte rfcID, string rfcName, byte[] frame)
        {
            ch.saved.RemoveAll(s => s.objectID == objectID && s.rfcID == rfcID && s.rfcName == rfcName);
            SavedCall call = new SavedCall();
            call.objectID = objectID;
            call.rfcID = rfcID;
            call.rfcName = rfcName;
            call.frame = frame;
            ch.saved.Add(call);
        }

        private void JoinChannel(ServerPlayer p, int channelID, string level, bool persistent, int limit, string password)
        {
            if (p.channel != null) LeaveChannel(p, true);

            ServerChannel ch;
            if (!_channels.TryGetValue(channelID, out ch))
            {
                ch = new ServerChannel();
                ch.id = channelID;
                ch.level = level;
                ch.persistent = persistent;
                ch.limit = limit > 0 ? limit : 65535;
                ch.password = password;
                _channels[channelID] = ch;
            }

            string error = null;
            if (ch.players.Count >= ch.limit) error = "The channel is full";
            else if (!string.IsNullOrEmpty(ch.password) && ch.password != password) error = "Wrong password";
            if (error != null)
            {
                if (ch.players.Count == 0 && !ch.persistent) _channels.Remove(channelID);
                FrameWriter fail = new FrameWriter(Packet.JoinFailed);
                fail.w.Write(channelID);
                fail.Str(error);
                p.conn.Send(fail.ToArray());
                return;
            }

            ch.players.Add(p);
            p.channel = ch;
            if (ch.host == null) ch.host = p;

            FrameWriter start = new FrameWriter(Packet.JoinStart);
            start.w.Write(channelID);
            start.Str(ch.level ?? level);
            start.w.Write(ch.host.id);
            start.w.Write(ch.players.Count);
            foreach (ServerPlayer q in ch.players)
            {
                start.w.Write(q.id);
                start.Str(q.name);
            }
            p.conn.Send(start.ToArray());

            foreach (ServerObject obj in ch.objects) p.conn.Send(CreatedFrame(ch, obj));
            foreach (SavedCall call in ch.saved) p.conn.Send(call.frame);

            FrameWriter end = new FrameWriter(Packet.JoinEnd);
            end.w.Write(channelID);
            p.conn.Send(end.ToArray());

            FrameWriter joined = new FrameWriter(Packet.PlayerJoined);
            joined.w.Write(channelID);
            joined.w.Write(p.id);
            joined.Str(p.name);
            SendToChannel(ch, joined.ToArray(), p);
        }

        private void LeaveChannel(ServerPlayer p, bool notifySelf)
        {
            ServerChannel ch = p.channel;
            if (ch == null) return;
            ch.players.Remove(p);
            p.channel = null;

            if (ch.host == p)
            {
                ch.host = ch.players.Count > 0 ? ch.players[0] : null;
                if (ch.host != null)
                {
                    FrameWriter f = new FrameWriter(Packet.SetHost);
                    f.w.Write(ch.id);
                    f.w.Write(ch.host.id);
                    SendToChannel(ch, f.ToArray(), null);
                }
            }

            foreach (ServerObject obj in ch.objects.ToArray())
            {
                if (obj.owner != p.id) continue;
                if (obj.persistent && ch.host != null)
                {
                    obj.owner = ch.host.id;
                    FrameWriter f = new FrameWriter(Packet.SetOwner);
                    f.w.Write(obj.id);
                    f.w.Write(obj.owner);
                    SendToChannel(ch, f.ToArray(), null);
                }
                else if (!obj.persistent)
                {
                    DestroyObject(ch, obj);
                }
            }

            FrameWriter left = new FrameWriter(Packet.PlayerLeft);
            left.w.Write(ch.id);
            left.w.Write(p.id);
            SendToChannel(ch, left.ToArray(), null);

            if (notifySelf)
            {
                FrameWriter f = new FrameWriter(Packet.Left);
                f.w.Write(ch.id);
                p.conn.Send(f.ToArray());
            }

            if (ch.players.Count == 0 && !ch.persistent) _channels.Remove(ch.id);
        }

        private void DestroyObject(ServerChannel ch, ServerObject obj)
        {
            ch.objects.Remove(obj);
            ch.saved.RemoveAll(s => s.objectID == obj.id);
            FrameWriter f = new FrameWriter(Packet.Destroyed);
            f.w.Write(obj.id);
            SendToChannel(ch, f.ToArray(), null);
        }

        private static byte[] CreatedFrame(ServerChannel ch, ServerObject obj)
        {
            FrameWriter f = new FrameWriter(Packet.Created);
            f.w.Write(obj.id);
            f.w.Write(obj.owner);
            f.w.Write(ch.id);
            f.Str(obj.rcc);
            f.Str(obj.path);
            f.w.Write(obj.args);
            return f.ToArray();
        }

        private static void SendToChannel(ServerChannel ch, byte[] frame, ServerPlayer except)
        {
            foreach (ServerPlayer q in ch.players)
            {
                if (q != except) q.conn.Send(frame);
            }
        }
    }
}
