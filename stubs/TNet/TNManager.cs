// Stand-in for the TNet networking library: TNManager, the client (connection, channels, events, creation, calls).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace TNet
{
    /// <summary>
    /// The client side: one connection to a game server over TCP and at most one channel at a time.
    /// Network I/O runs on background threads; every event, creation call and remote function call
    /// runs on the main thread, from the Update of a hidden TNManager object kept across scenes
    /// (added on first use). Joining a channel loads its level and holds further messages until the
    /// next frame, once the level is in place; then the channel's objects and saved calls are replayed
    /// and onJoinChannel runs. Adding a TNManager component to a scene is allowed and does nothing more.
    /// </summary>
    public class TNManager : MonoBehaviour
    {
        // ---------------------------------------------------------------- events

        public static Action<string> onError;
        public static Action<bool, string> onConnect;
        public static Action onDisconnect;
        public static Action<int, bool, string> onJoinChannel;
        public static Action<int> onLeaveChannel;
        public static Action<int, Player> onPlayerJoin;
        public static Action<int, Player> onPlayerLeave;
        public static Action<int, Player> onSetHost;
        public static Action<Player, string> onRenamePlayer;

        // ---------------------------------------------------------------- state

        private sealed class Incoming
        {
            public const byte FRAME = 0, CONNECT_FAILED = 1, CLOSED = 2;
            public int gen;
            public byte kind;
            public byte[] frame;
            public string message;
            public long arrivedTicks;
        }

        private sealed class Creation
        {
            public uint id;
            public int owner;
            public int channel;
            public TNObject adopted;
        }

        private static readonly object s_lock = new object();
        private static readonly ConcurrentQueue<Incoming> s_in = new ConcurrentQueue<Incoming>();
        private static readonly System.Collections.Generic.List<byte[]> s_pendingOut = new System.Collections.Generic.List<byte[]>();
        private static readonly Dictionary<int, Player> s_known = new Dictionary<int, Player>();
        private static readonly List<Player> s_players = new List<Player>();
        private static readonly Stopwatch s_clock = Stopwatch.StartNew();

        private static TNManager s_pump;
        private static bool s_makingPump;
        private static Connection s_conn;
        private static int s_gen;
        private static bool s_connecting;
        private static bool s_connected;
        private static Player s_player = new Player(0, "Guest");
        private static int s_channelID;
        private static bool s_channelKnown;
        private static bool s_joining;
        private static int s_hostID;
        private static int s_ping;
        private static long s_lastPingMs = -100000;
        private static bool s_noDelay = true;
        private static int s_resumeFrame;
        private static Creation s_creation;
        private static uint s_localObjectID = 0x7F000000;
        private static Dictionary<string, MethodInfo> s_rcc;

        // ---------------------------------------------------------------- properties

        public static bool isConnected { get { return s_connected; } }

        /// <summary>In a channel (the join has completed).</summary>
        public static bool isInChannel { get { return s_connected && s_channelKnown && !s_joining; } }

        /// <summary>From JoinChannel until the join completes or fails.</summary>
        public static bool isJoiningChannel { get { return s_joining; } }

        /// <summary>This client hosts its channel (known as soon as the join is accepted, before the
        /// level loads). Always true when not connected.</summary>
        public static bool isHosting
        {
            get { return !s_connected || (s_channelKnown && s_hostID == s_player.id); }
        }

        public static int playerID { get { return s_player.id; } }

        public static Player player { get { return s_player; } }

        public static string playerName
        {
            get { return s_player.name; }
            set
            {
                if (value == null || value == s_player.name) return;
                string previous = s_player.name;
                s_player.name = value;
                if (s_connected)
                {
                    FrameWriter f = new FrameWriter(Packet.Rename);
                    f.Str(value);
                    SendFrame(f.ToArray());
                    if (s_channelKnown) Raise(() => { if (onRenamePlayer != null) onRenamePlayer(s_player, previous); });
                }
            }
        }

        /// <summary>The other players in this client's channel.</summary>
        public static List<Player> players { get { return s_players; } }

        /// <summary>Round trip to the server in milliseconds (at least 1 once measured), 0 before.</summary>
        public static int ping { get { return s_connected ? s_ping : 0; } }

        /// <summary>No UDP here: every message goes over TCP.</summary>
        public static bool canUseUDP { get { return false; } }

        public static bool noDelay
        {
            get { return s_noDelay; }
            set
            {
                s_noDelay = value;
                Connection c = s_conn;
                if (c != null) c.noDelay = value;
            }
        }

        internal static int currentChannelID { get { return s_channelKnown ? s_channelID : 0; } }

        internal static int sceneOwnerID { get { return s_connected ? s_hostID : s_player.id; } }

        internal static bool isCreating { get { return s_creation != null; } }

        public static Player GetHost(int channelID)
        {
            if (!s_connected) return s_player;
            if (!s_channelKnown || channelID != s_channelID) return null;
            return FindPlayer(s_hostID);
        }

        internal static Player FindPlayer(int id)
        {
            if (id == s_player.id) return s_player;
            Player p;
            return s_known.TryGetValue(id, out p) ? p : null;
        }

        // ---------------------------------------------------------------- connecting

        /// <summary>Connects to the server this process runs (TNServerInstance).</summary>
        public static void Connect()
        {
            if (TNServerInstance.isActive)
            {
                IPEndPoint ep = new IPEndPoint(IPAddress.Loopback, TNServerInstance.listeningPort);
                Connect(ep, ep);
            }
            else
            {
                EnsurePump();
                CloseQuietly();
                s_connecting = true;
                s_in.Enqueue(new Incoming { gen = s_gen, kind = Incoming.CONNECT_FAILED, message = "No server is running in this process" });
            }
        }

        /// <summary>Connects to a server, trying the internal address first, then the external one.</summary>
        public static void Connect(IPEndPoint externalIP, IPEndPoint internalIP)
        {
            EnsurePump();
            CloseQuietly();
            int gen;
            lock (s_lock)
            {
                gen = s_gen;
                s_connecting = true;
            }
            System.Collections.Generic.List<IPEndPoint> targets = new System.Collections.Generic.List<IPEndPoint>();
            if (internalIP != null) targets.Add(internalIP);
            if (externalIP != null && !externalIP.Equals(internalIP)) targets.Add(externalIP);
            string name = s_player.name;
            Thread t = new Thread(() => ConnectThread(gen, targets, name));
            t.IsBackground = true;
            t.Name = "TNet connect";
            t.Start();
        }

        private static void ConnectThread(int gen, System.Collections.Generic.List<IPEndPoint> targets, string name)
        {
            Connection conn = null;
            foreach (IPEndPoint ep in targets)
            {
                conn = Connection.Open(ep, 3000);
                if (conn != null) break;
            }
            if (conn == null)
            {
                s_in.Enqueue(new Incoming { gen = gen, kind = Incoming.CONNECT_FAILED, message = "Unable to connect" });
                return;
            }
            conn.onFrame = (c, frame) => s_in.Enqueue(new Incoming { gen = gen, kind = Incoming.FRAME, frame = frame, arrivedTicks = s_clock.ElapsedTicks });
            conn.onClose = c => s_in.Enqueue(new Incoming { gen = gen, kind = Incoming.CLOSED });
            lock (s_lock)
            {
                if (gen != s_gen)
                {
                    conn.Close();
                    return;
                }
                conn.noDelay = s_noDelay;
                FrameWriter hello = new FrameWriter(Packet.Hello);
                hello.Str(name);
                conn.Send(hello.ToArray());
                foreach (byte[] f in s_pendingOut) conn.Send(f);
                s_pendingOut.Clear();
                s_conn = conn;
            }
            conn.Start("TNet client");
        }

        public static void Disconnect()
        {
            bool was = s_connected;
            CloseQuietly();
            if (was) Raise(() => { if (onDisconnect != null) onDisconnect(); });
        }

        /// <summary>Drops the connection and the session without raising events.</summary>
        private static void CloseQuietly()
        {
            Connection conn;
            lock (s_lock)
            {
                s_gen++;
                conn = s_conn;
                s_conn = null;
                s_pendingOut.Clear();
            }
            bool hadChannel = s_channelKnown;
            int channel = s_channelID;
            s_connecting = false;
            s_connected = false;
            s_channelKnown = false;
            s_joining = false;
            s_channelID = 0;
            s_hostID = 0;
            s_ping = 0;
            s_player.id = 0;
            s_players.Clear();
            s_resumeFrame = 0;
            if (conn != null) conn.Close();
            if (hadChannel) DestroyDynamic(channel);
        }

        private static void SendFrame(byte[] frame)
        {
            lock (s_lock)
            {
                if (s_conn != null) s_conn.Send(frame);
                else if (s_connecting) s_pendingOut.Add(frame);
            }
        }

        // ---------------------------------------------------------------- channels

        /// <summary>Joins a channel (leaving the current one) and loads its level. Only one channel
        /// at a time is supported, so leaveCurrentChannel is always honoured as true.</summary>
        public static void JoinChannel(int channelID, string levelName, bool persistent = false, int playerLimit = 65535,
            string password = null, bool leaveCurrentChannel = true)
        {
            EnsurePump();
            if (!s_connected && !s_connecting)
            {
                Raise(() => { if (onJoinChannel != null) onJoinChannel(channelID, false, "Not connected"); });
                return;
            }
            s_joining = true;
            FrameWriter f = new FrameWriter(Packet.Join);
            f.w.Write(channelID);
            f.Str(levelName);
            f.w.Write(persistent);
            f.w.Write(playerLimit);
            f.Str(password);
            SendFrame(f.ToArray());
        }

        public static void LeaveChannel()
        {
            if (!s_connected) return;
            SendFrame(new FrameWriter(Packet.Leave).ToArray());
        }

        public static void LeaveChannel(int channelID)
        {
            if (s_channelKnown && channelID == s_channelID) LeaveChannel();
        }

        // ---------------------------------------------------------------- objects and calls

        /// <summary>Creates an object on every client of the channel (late joiners too): each loads
        /// the prefab with Resources.Load and calls the static [RCC] function named rccName with the
        /// prefab and objs. The caller owns the object.</summary>
        public static void Instantiate(int channelID, string rccName, string path, bool persistent, params object[] objs)
        {
            EnsurePump();
            if (!s_connected)
            {
                CreateObject(s_localObjectID++, s_player.id, channelID, rccName, path, objs ?? new object[0]);
                return;
            }
            FrameWriter f = new FrameWriter(Packet.Create);
            f.w.Write(channelID);
            f.w.Write(persistent);
            f.Str(rccName);
            f.Str(path);
            Serializer.WriteArgs(f.w, objs);
            SendFrame(f.ToArray());
        }

        internal static void SendRFC(TNObject tno, byte rfcID, string rfcName, byte target, int playerID, object[] objs)
        {
            if (objs == null) objs = new object[0];
            if (!s_connected)
            {
                bool toSelf = target == GameServer.TARGET_PLAYER ? playerID == s_player.id
                    : (target == (byte)Target.All || target == (byte)Target.AllSaved || target == (byte)Target.Host);
                if (toSelf) tno.Execute(rfcID, rfcName, Serializer.ReadArgs(Serializer.Args(objs)));
                return;
            }
            EnsurePump();
            FrameWriter f = new FrameWriter(Packet.Forward);
            f.w.Write(tno.uid);
            f.w.Write(rfcID);
            f.Str(rfcName);
            f.w.Write(target);
            f.w.Write(playerID);
            Serializer.WriteArgs(f.w, objs);
            SendFrame(f.ToArray());
        }

        internal static void SendDestroy(TNObject tno)
        {
            FrameWriter f = new FrameWriter(Packet.Destroy);
            f.w.Write(tno.uid);
            SendFrame(f.ToArray());
        }

        /// <summary>Inside a creation call, hands the new object's id and owner to the first TNObject
        /// that asks for them (so Awake of the new object can read them).</summary>
        internal static bool TryAdopt(TNObject tno)
        {
            Creation c = s_creation;
            if (c == null || c.adopted != null) return false;
            c.adopted = tno;
            tno.AssignDynamic(c.id, c.owner, c.channel);
            return true;
        }

        private static void CreateObject(uint id, int owner, int channel, string rccName, string path, object[] args)
        {
            GameObject prefab = string.IsNullOrEmpty(path) ? null : Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                Debug.LogError("[TNet] Unable to load the prefab \"" + path + "\"");
                return;
            }
            MethodInfo rcc = FindRCC(rccName);
            if (rcc == null)
            {
                Debug.LogError("[TNet] Unable to find the [RCC] function \"" + rccName + "\"");
                return;
            }
            ParameterInfo[] ps = rcc.GetParameters();
            if (ps.Length != args.Length + 1)
            {
                Debug.LogError("[TNet] " + rccName + " takes " + (ps.Length - 1) + " argument(s) after the prefab, got " + args.Length);
                return;
            }
            object[] call = new object[ps.Length];
            call[0] = prefab;
            try
            {
                for (int i = 0; i < args.Length; i++) call[i + 1] = Serializer.ConvertTo(args[i], ps[i + 1].ParameterType);
            }
            catch (Exception e)
            {
                Debug.LogError("[TNet] " + rccName + ": " + e.Message);
                return;
            }

            Creation creation = new Creation { id = id, owner = owner, channel = channel };
            Creation outer = s_creation;
            s_creation = creation;
            object result = null;
            try
            {
                result = rcc.Invoke(null, call);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError("[TNet] " + rccName + " threw " + e.InnerException);
            }
            finally
            {
                s_creation = outer;
            }

            GameObject go = result as GameObject;
            if (go == null && result is Component) go = ((Component)result).gameObject;
            if (go == null) return;
            TNObject tno = go.GetComponent<TNObject>();
            if (tno == null) tno = creation.adopted != null ? creation.adopted : go.AddComponent<TNObject>();
            tno.AssignDynamic(id, owner, channel);
        }

        private static MethodInfo FindRCC(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            MethodInfo m;
            if (s_rcc != null && s_rcc.TryGetValue(name, out m)) return m;
            // (Re)scan: assemblies may have loaded since the last look.
            Dictionary<string, MethodInfo> found = new Dictionary<string, MethodInfo>();
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null) continue;
                    MethodInfo[] methods;
                    try
                    {
                        methods = t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    foreach (MethodInfo mi in methods)
                    {
                        bool isRCC;
                        try
                        {
                            isRCC = mi.IsDefined(typeof(RCC), false);
                        }
                        catch (Exception)
                        {
                            // An attribute whose type cannot load (seen in test hosts): not ours.
                            continue;
                        }
                        if (isRCC && !found.ContainsKey(mi.Name)) found[mi.Name] = mi;
                    }
                }
            }
            s_rcc = found;
            return s_rcc.TryGetValue(name, out m) ? m : null;
        }

        private static void DestroyDynamic(int channel)
        {
            foreach (TNObject t in TNObject.DynamicIn(channel))
            {
                if (t != null) Destroy(t.gameObject);
            }
        }

        // ---------------------------------------------------------------- main-thread pump

        private static void EnsurePump()
        {
            if (s_pump != null) return;
            s_makingPump = true;
            try
            {
                GameObject go = new GameObject("TNManager");
                s_pump = go.AddComponent<TNManager>();
                DontDestroyOnLoad(go);
            }
            finally
            {
                s_makingPump = false;
            }
        }

        private void Awake()
        {
            if (s_makingPump) s_pump = this;
        }

        private void Update()
        {
            if (this != s_pump) return;

            if (s_connected)
            {
                long now = s_clock.ElapsedMilliseconds;
                if (now - s_lastPingMs >= 2000)
                {
                    s_lastPingMs = now;
                    FrameWriter f = new FrameWriter(Packet.Ping);
                    f.w.Write(s_clock.ElapsedTicks);
                    SendFrame(f.ToArray());
                }
            }

            Incoming item;
            while (Time.frameCount >= s_resumeFrame && s_in.TryDequeue(out item))
            {
                if (item.gen != s_gen) continue;
                try
                {
                    Process(item);
                }
                catch (Exception e)
                {
                    Debug.LogError("[TNet] " + e);
                }
            }
        }

        private static void Raise(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogError("[TNet] " + e);
            }
        }

        private static void Process(Incoming item)
        {
            if (item.kind == Incoming.CONNECT_FAILED)
            {
                s_connecting = false;
                string msg = item.message;
                Raise(() => { if (onConnect != null) onConnect(false, msg); });
                return;
            }
            if (item.kind == Incoming.CLOSED)
            {
                bool wasConnected = s_connected;
                CloseQuietly();
                if (wasConnected) Raise(() => { if (onDisconnect != null) onDisconnect(); });
                else Raise(() => { if (onConnect != null) onConnect(false, "The server closed the connection"); });
                return;
            }

            BinaryReader r = FrameReader.Open(item.frame);
            byte type = r.ReadByte();
            switch (type)
            {
                case Packet.Welcome:
                {
                    s_player.id = r.ReadInt32();
                    s_player.name = FrameReader.Str(r) ?? s_player.name;
                    s_connecting = false;
                    s_connected = true;
                    s_lastPingMs = -100000;
                    Raise(() => { if (onConnect != null) onConnect(true, ""); });
                    break;
                }
                case Packet.JoinStart:
                {
                    int channel = r.ReadInt32();
                    string level = FrameReader.Str(r);
                    int host = r.ReadInt32();
                    int n = r.ReadInt32();
                    s_players.Clear();
                    for (int i = 0; i < n; i++)
                    {
                        Player p = Known(r.ReadInt32(), FrameReader.Str(r));
                        if (p != s_player) s_players.Add(p);
                    }
                    s_channelID = channel;
                    s_hostID = host;
                    s_channelKnown = true;
                    s_joining = true;
                    if (!string.IsNullOrEmpty(level))
                    {
                        SceneManager.LoadScene(level);
                        // The level is swapped in at the end of this frame; the rest waits for it.
                        s_resumeFrame = Time.frameCount + 1;
                    }
                    break;
                }
                case Packet.JoinEnd:
                {
                    int channel = r.ReadInt32();
                    s_joining = false;
                    Raise(() => { if (onJoinChannel != null) onJoinChannel(channel, true, ""); });
                    break;
                }
                case Packet.JoinFailed:
                {
                    int channel = r.ReadInt32();
                    string msg = FrameReader.Str(r);
                    s_joining = false;
                    Raise(() => { if (onJoinChannel != null) onJoinChannel(channel, false, msg); });
                    Raise(() => { if (onError != null) onError(msg); });
                    break;
                }
                case Packet.Left:
                {
                    int channel = r.ReadInt32();
                    DestroyDynamic(channel);
                    s_channelKnown = false;
                    s_channelID = 0;
                    s_hostID = 0;
                    s_players.Clear();
                    Raise(() => { if (onLeaveChannel != null) onLeaveChannel(channel); });
                    break;
                }
                case Packet.PlayerJoined:
                {
                    int channel = r.ReadInt32();
                    Player p = Known(r.ReadInt32(), FrameReader.Str(r));
                    if (!s_players.Contains(p)) s_players.Add(p);
                    Raise(() => { if (onPlayerJoin != null) onPlayerJoin(channel, p); });
                    break;
                }
                case Packet.PlayerLeft:
                {
                    int channel = r.ReadInt32();
                    Player p = FindPlayer(r.ReadInt32());
                    if (p == null) break;
                    s_players.Remove(p);
                    Raise(() => { if (onPlayerLeave != null) onPlayerLeave(channel, p); });
                    break;
                }
                case Packet.SetHost:
                {
                    int channel = r.ReadInt32();
                    s_hostID = r.ReadInt32();
                    Player host = FindPlayer(s_hostID);
                    Raise(() => { if (onSetHost != null) onSetHost(channel, host); });
                    break;
                }
                case Packet.Created:
                {
                    uint id = r.ReadUInt32();
                    int owner = r.ReadInt32();
                    int channel = r.ReadInt32();
                    string rcc = FrameReader.Str(r);
                    string path = FrameReader.Str(r);
                    object[] args = Serializer.ReadArgs(r);
                    CreateObject(id, owner, channel, rcc, path, args);
                    break;
                }
                case Packet.Destroyed:
                {
                    TNObject t = TNObject.Find(r.ReadUInt32());
                    if (t != null) Destroy(t.gameObject);
                    break;
                }
                case Packet.SetOwner:
                {
                    TNObject t = TNObject.Find(r.ReadUInt32());
                    int owner = r.ReadInt32();
                    if (t != null) t.SetOwner(owner);
                    break;
                }
                case Packet.Call:
                {
                    uint id = r.ReadUInt32();
                    byte rfcID = r.ReadByte();
                    string rfcName = FrameReader.Str(r);
                    object[] args = Serializer.ReadArgs(r);
                    TNObject t = TNObject.Find(id);
                    if (t != null) t.Execute(rfcID, rfcName, args);
                    else Debug.LogWarning("[TNet] " + (rfcName ?? ("#" + rfcID)) + " sent to object " + id + ", which is not here");
                    break;
                }
                case Packet.Renamed:
                {
                    Player p = FindPlayer(r.ReadInt32());
                    string name = FrameReader.Str(r);
                    if (p == null || p == s_player) break;
                    string previous = p.name;
                    p.name = name;
                    Raise(() => { if (onRenamePlayer != null) onRenamePlayer(p, previous); });
                    break;
                }
                case Packet.Pong:
                {
                    long sent = r.ReadInt64();
                    double ms = (item.arrivedTicks - sent) * 1000.0 / Stopwatch.Frequency;
                    s_ping = Math.Max(1, (int)Math.Ceiling(ms));
                    break;
                }
            }
        }

        private static Player Known(int id, string name)
        {
            if (id == s_player.id) return s_player;
            Player p;
            if (!s_known.TryGetValue(id, out p))
            {
                p = new Player(id, name);
                s_known[id] = p;
            }
            else if (name != null)
            {
                p.name = name;
            }
            return p;
        }
    }
}
