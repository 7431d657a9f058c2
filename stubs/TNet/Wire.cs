// Stand-in for the TNet networking library: length-prefixed binary frames over TCP and the argument serializer.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace TNet
{
    /// <summary>Frame type codes; the first byte of every frame.</summary>
    internal static class Packet
    {
        // Client to game server.
        public const byte Hello = 1;          // name
        public const byte Join = 2;           // channel, level, persistent, limit, password
        public const byte Leave = 3;          // channel
        public const byte Create = 4;         // channel, persistent, rcc, path, args
        public const byte Destroy = 5;        // object id
        public const byte Forward = 6;        // object id, rfc id, rfc name, target, player id, args
        public const byte Rename = 7;         // name
        public const byte Ping = 8;           // client time
        // Game server to client.
        public const byte Welcome = 20;       // player id, name
        public const byte JoinStart = 21;     // channel, level, host id, players (id, name)
        public const byte JoinEnd = 22;       // channel
        public const byte JoinFailed = 23;    // channel, message
        public const byte Left = 24;          // channel
        public const byte PlayerJoined = 25;  // channel, id, name
        public const byte PlayerLeft = 26;    // channel, id
        public const byte SetHost = 27;       // channel, id
        public const byte Created = 28;       // object id, owner, channel, rcc, path, args
        public const byte Destroyed = 29;     // object id
        public const byte Call = 30;          // object id, rfc id, rfc name, args
        public const byte Renamed = 31;       // id, name
        public const byte Pong = 32;          // client time
        public const byte SetOwner = 33;      // object id, owner
        // Lobby.
        public const byte LobbyRegister = 40;   // name, address, port, player count
        public const byte LobbyUnregister = 41;
        public const byte LobbyRequest = 42;
        public const byte LobbyList = 43;       // count, (name, address, port, player count)*
    }

    /// <summary>Builds one frame: the type byte, then whatever the caller writes.</summary>
    internal sealed class FrameWriter
    {
        private readonly MemoryStream _ms = new MemoryStream();
        public readonly BinaryWriter w;

        public FrameWriter(byte type)
        {
            w = new BinaryWriter(_ms, Encoding.UTF8);
            w.Write(type);
        }

        public void Str(string s)
        {
            w.Write(s != null);
            if (s != null) w.Write(s);
        }

        public byte[] ToArray()
        {
            w.Flush();
            return _ms.ToArray();
        }
    }

    internal static class FrameReader
    {
        public static string Str(BinaryReader r)
        {
            return r.ReadBoolean() ? r.ReadString() : null;
        }

        public static BinaryReader Open(byte[] frame)
        {
            return new BinaryReader(new MemoryStream(frame, false), Encoding.UTF8);
        }

        /// <summary>The bytes left after the reader's position (the raw argument block).</summary>
        public static byte[] Rest(BinaryReader r)
        {
            MemoryStream ms = (MemoryStream)r.BaseStream;
            int n = (int)(ms.Length - ms.Position);
            return r.ReadBytes(n);
        }
    }

    /// <summary>
    /// The argument serializer: null, bool, byte, sbyte, short, ushort, int, uint, long, ulong, char,
    /// float, double, string, Vector2, Vector3, Vector4, Quaternion, Color, Color32, enums (as their
    /// underlying integer) and one-dimensional arrays of these.
    /// </summary>
    internal static class Serializer
    {
        private const byte tNull = 0, tBool = 1, tByte = 2, tSByte = 3, tShort = 4, tUShort = 5, tInt = 6, tUInt = 7,
            tLong = 8, tULong = 9, tFloat = 10, tDouble = 11, tString = 12, tVector2 = 13, tVector3 = 14,
            tVector4 = 15, tQuaternion = 16, tColor = 17, tColor32 = 18, tChar = 19, tArray = 30, tObject = 255;

        public static byte[] Args(object[] args)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8);
            WriteArgs(w, args);
            w.Flush();
            return ms.ToArray();
        }

        public static void WriteArgs(BinaryWriter w, object[] args)
        {
            int n = args == null ? 0 : args.Length;
            w.Write(n);
            for (int i = 0; i < n; i++) WriteValue(w, args[i]);
        }

        public static object[] ReadArgs(BinaryReader r)
        {
            int n = r.ReadInt32();
            object[] args = new object[n];
            for (int i = 0; i < n; i++) args[i] = ReadValue(r);
            return args;
        }

        public static object[] ReadArgs(byte[] block)
        {
            return ReadArgs(FrameReader.Open(block));
        }

        private static byte TagOf(Type t)
        {
            if (t.IsEnum) t = Enum.GetUnderlyingType(t);
            if (t == typeof(bool)) return tBool;
            if (t == typeof(byte)) return tByte;
            if (t == typeof(sbyte)) return tSByte;
            if (t == typeof(short)) return tShort;
            if (t == typeof(ushort)) return tUShort;
            if (t == typeof(int)) return tInt;
            if (t == typeof(uint)) return tUInt;
            if (t == typeof(long)) return tLong;
            if (t == typeof(ulong)) return tULong;
            if (t == typeof(char)) return tChar;
            if (t == typeof(float)) return tFloat;
            if (t == typeof(double)) return tDouble;
            if (t == typeof(string)) return tString;
            if (t == typeof(Vector2)) return tVector2;
            if (t == typeof(Vector3)) return tVector3;
            if (t == typeof(Vector4)) return tVector4;
            if (t == typeof(Quaternion)) return tQuaternion;
            if (t == typeof(Color)) return tColor;
            if (t == typeof(Color32)) return tColor32;
            if (t.IsArray) return tArray;
            return tObject;
        }

        private static Type TypeOf(byte tag)
        {
            switch (tag)
            {
                case tBool: return typeof(bool);
                case tByte: return typeof(byte);
                case tSByte: return typeof(sbyte);
                case tShort: return typeof(short);
                case tUShort: return typeof(ushort);
                case tInt: return typeof(int);
                case tUInt: return typeof(uint);
                case tLong: return typeof(long);
                case tULong: return typeof(ulong);
                case tChar: return typeof(char);
                case tFloat: return typeof(float);
                case tDouble: return typeof(double);
                case tString: return typeof(string);
                case tVector2: return typeof(Vector2);
                case tVector3: return typeof(Vector3);
                case tVector4: return typeof(Vector4);
                case tQuaternion: return typeof(Quaternion);
                case tColor: return typeof(Color);
                case tColor32: return typeof(Color32);
                default: return typeof(object);
            }
        }

        private static void WriteValue(BinaryWriter w, object o)
        {
            if (o == null)
            {
                w.Write(tNull);
                return;
            }
            byte tag = TagOf(o.GetType());
            if (tag == tObject)
            {
                // Any type outside the list above throws in this stub, whereas TNet's own
                // serializer also writes further types such as generic lists and its data nodes.
                throw new ArgumentException("TNet cannot send a value of type " + o.GetType().FullName);
            }
            w.Write(tag);
            if (tag == tArray)
            {
                Array a = (Array)o;
                Type et = o.GetType().GetElementType();
                byte etag = TagOf(et);
                if (etag == tArray) etag = tObject;
                w.Write(etag);
                w.Write(a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    if (etag == tObject) WriteValue(w, a.GetValue(i));
                    else WriteBody(w, etag, a.GetValue(i));
                }
                return;
            }
            WriteBody(w, tag, o);
        }

        private static void WriteBody(BinaryWriter w, byte tag, object o)
        {
            if (o != null && o.GetType().IsEnum)
            {
                o = Convert.ChangeType(o, Enum.GetUnderlyingType(o.GetType()));
            }
            switch (tag)
            {
                case tBool: w.Write((bool)o); break;
                case tByte: w.Write((byte)o); break;
                case tSByte: w.Write((sbyte)o); break;
                case tShort: w.Write((short)o); break;
                case tUShort: w.Write((ushort)o); break;
                case tInt: w.Write((int)o); break;
                case tUInt: w.Write((uint)o); break;
                case tLong: w.Write((long)o); break;
                case tULong: w.Write((ulong)o); break;
                case tChar: w.Write((ushort)(char)o); break;
                case tFloat: w.Write((float)o); break;
                case tDouble: w.Write((double)o); break;
                case tString:
                    w.Write(o != null);
                    if (o != null) w.Write((string)o);
                    break;
                case tVector2: { Vector2 v = (Vector2)o; w.Write(v.x); w.Write(v.y); break; }
                case tVector3: { Vector3 v = (Vector3)o; w.Write(v.x); w.Write(v.y); w.Write(v.z); break; }
                case tVector4: { Vector4 v = (Vector4)o; w.Write(v.x); w.Write(v.y); w.Write(v.z); w.Write(v.w); break; }
                case tQuaternion: { Quaternion q = (Quaternion)o; w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break; }
                case tColor: { Color c = (Color)o; w.Write(c.r); w.Write(c.g); w.Write(c.b); w.Write(c.a); break; }
                case tColor32: { Color32 c = (Color32)o; w.Write(c.r); w.Write(c.g); w.Write(c.b); w.Write(c.a); break; }
                default: throw new ArgumentException("TNet cannot send a value of type " + o.GetType().FullName);
            }
        }

        private static object ReadValue(BinaryReader r)
        {
            byte tag = r.ReadByte();
            if (tag == tNull) return null;
            if (tag == tArray)
            {
                byte etag = r.ReadByte();
                int n = r.ReadInt32();
                Array a = Array.CreateInstance(TypeOf(etag), n);
                for (int i = 0; i < n; i++)
                {
                    a.SetValue(etag == tObject ? ReadValue(r) : ReadBody(r, etag), i);
                }
                return a;
            }
            return ReadBody(r, tag);
        }

        private static object ReadBody(BinaryReader r, byte tag)
        {
            switch (tag)
            {
                case tBool: return r.ReadBoolean();
                case tByte: return r.ReadByte();
                case tSByte: return r.ReadSByte();
                case tShort: return r.ReadInt16();
                case tUShort: return r.ReadUInt16();
                case tInt: return r.ReadInt32();
                case tUInt: return r.ReadUInt32();
                case tLong: return r.ReadInt64();
                case tULong: return r.ReadUInt64();
                case tChar: return (char)r.ReadUInt16();
                case tFloat: return r.ReadSingle();
                case tDouble: return r.ReadDouble();
                case tString: return r.ReadBoolean() ? r.ReadString() : null;
                case tVector2: return new Vector2(r.ReadSingle(), r.ReadSingle());
                case tVector3: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case tVector4: return new Vector4(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case tQuaternion: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case tColor: return new Color(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case tColor32: return new Color32(r.ReadByte(), r.ReadByte(), r.ReadByte(), r.ReadByte());
                default: throw new InvalidDataException("TNet: unknown value tag " + tag);
            }
        }

        /// <summary>Converts a received value to a parameter's type (numbers between widths, numbers to
        /// enums, arrays element by element).</summary>
        public static object ConvertTo(object v, Type p)
        {
            if (p.IsByRef) p = p.GetElementType();
            if (v == null)
            {
                return p.IsValueType ? Activator.CreateInstance(p) : null;
            }
            if (p.IsInstanceOfType(v)) return v;
            if (p.IsEnum)
            {
                return Enum.ToObject(p, Convert.ToInt64(v));
            }
            if (v.GetType().IsEnum)
            {
                v = Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType()));
            }
            if (p.IsArray && v is Array)
            {
                Array src = (Array)v;
                Type et = p.GetElementType();
                Array dst = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(ConvertTo(src.GetValue(i), et), i);
                return dst;
            }
            if (v is IConvertible && (p.IsPrimitive || p == typeof(string) || p == typeof(decimal)))
            {
                return Convert.ChangeType(v, p, System.Globalization.CultureInfo.InvariantCulture);
            }
            throw new InvalidCastException("TNet: cannot pass a " + v.GetType().Name + " as a " + p.Name);
        }
    }

    /// <summary>
    /// One TCP connection that carries frames (a 4-byte little-endian length, then the frame). A reader
    /// thread hands each frame to onFrame; a writer thread sends the queued frames in order.
    /// </summary>
    internal sealed class Connection
    {
        private const int MAX_FRAME = 16 * 1024 * 1024;

        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly BlockingCollection<byte[]> _out = new BlockingCollection<byte[]>();
        private int _closed;

        public Action<Connection, byte[]> onFrame;
        public Action<Connection> onClose;
        public object tag;

        public bool isClosed { get { return _closed != 0; } }

        public Connection(TcpClient client)
        {
            _client = client;
            _client.NoDelay = true;
            _stream = client.GetStream();
        }

        public bool noDelay
        {
            set
            {
                try { _client.NoDelay = value; } catch (Exception) { }
            }
        }

        /// <summary>Lets a listener take its port again while old connections on it wait out TIME_WAIT, but not share it
        /// with another listener: .NET's ReuseAddress also sets SO_REUSEPORT on Linux, with which a second process's
        /// lobby or server would listen on the same port and split the clients between the two.</summary>
        public static void AllowRebind(Socket listener)
        {
            if (OperatingSystem.IsLinux()) listener.SetRawSocketOption(1, 2, BitConverter.GetBytes(1)); // SOL_SOCKET, SO_REUSEADDR
        }

        /// <summary>Opens a connection to 'address' within the timeout, or returns null.</summary>
        public static Connection Open(IPEndPoint address, int timeoutMs)
        {
            TcpClient c = new TcpClient(address.AddressFamily);
            try
            {
                if (!c.ConnectAsync(address.Address, address.Port).Wait(timeoutMs) || !c.Connected)
                {
                    c.Close();
                    return null;
                }
                return new Connection(c);
            }
            catch (Exception)
            {
                c.Close();
                return null;
            }
        }

        public void Start(string name)
        {
            Thread reader = new Thread(ReadLoop);
            reader.IsBackground = true;
            reader.Name = name + " reader";
            reader.Start();
            Thread writer = new Thread(WriteLoop);
            writer.IsBackground = true;
            writer.Name = name + " writer";
            writer.Start();
        }

        public void Send(byte[] frame)
        {
            if (_closed != 0) return;
            try
            {
                _out.Add(frame);
            }
            catch (InvalidOperationException)
            {
                // Closed meanwhile.
            }
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0) return;
            try { _out.CompleteAdding(); } catch (Exception) { }
            try { _client.Close(); } catch (Exception) { }
            Action<Connection> cb = onClose;
            if (cb != null)
            {
                try { cb(this); } catch (Exception e) { Console.Error.WriteLine("[TNet] " + e); }
            }
        }

        private void ReadLoop()
        {
            byte[] header = new byte[4];
            try
            {
                while (_closed == 0)
                {
                    _stream.ReadExactly(header, 0, 4);
                    int len = BinaryPrimitives.ReadInt32LittleEndian(header);
                    if (len <= 0 || len > MAX_FRAME) throw new InvalidDataException("bad frame length " + len);
                    byte[] frame = new byte[len];
                    _stream.ReadExactly(frame, 0, len);
                    Action<Connection, byte[]> cb = onFrame;
                    if (cb != null) cb(this, frame);
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is ObjectDisposedException || e is SocketException || e is EndOfStreamException))
                {
                    Console.Error.WriteLine("[TNet] " + e);
                }
            }
            Close();
        }

        private void WriteLoop()
        {
            try
            {
                foreach (byte[] frame in _out.GetConsumingEnumerable())
                {
                    byte[] header = new byte[4];
                    BinaryPrimitives.WriteInt32LittleEndian(header, frame.Length);
                    _stream.Write(header, 0, 4);
                    _stream.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception)
            {
                Close();
            }
        }
    }
}
