// Stand-in for the Unity networking library: NetworkDiscovery, with the UDP broadcast replaced by a loopback port range.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// A listener takes the first free UDP port of broadcastPort .. broadcastPort+15 on 127.0.0.1; a
    /// broadcaster sends its beacon (key, version and broadcastData) to all of them every broadcastInterval
    /// milliseconds. Each beacon with the same key and version reaches OnReceivedBroadcast.
    /// </summary>
    public class NetworkDiscovery : MonoBehaviour
    {
        const int Ports = 16;

        public int broadcastPort = 47777;
        public int broadcastKey = 2222;
        public int broadcastVersion = 1;
        public int broadcastInterval = 1000;
        public string broadcastData = "HELLO";

        [NonSerialized] bool m_Initialized, m_IsServer, m_IsClient;
        [NonSerialized] UdpClient m_Socket;
        [NonSerialized] float m_NextSend;

        public bool running { get { return m_IsServer || m_IsClient; } }

        public bool Initialize()
        {
            // Here this only sets a flag and always returns true; Unity's Initialize also checks
            // the length of broadcastData and returns false when it is too long.
            m_Initialized = true;
            return true;
        }

        public bool StartAsServer()
        {
            if (!Check("StartAsServer")) return false;
            m_Socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            m_IsServer = true;
            m_NextSend = 0f;
            Engine.AddTicker(this);
            return true;
        }

        public bool StartAsClient()
        {
            if (!Check("StartAsClient")) return false;
            for (int port = broadcastPort; port < broadcastPort + Ports && m_Socket == null; port++)
            {
                try { m_Socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port)); }
                catch (SocketException) { }
            }
            if (m_Socket == null)
            {
                Debug.LogError("NetworkDiscovery StartAsClient: no free port from " + broadcastPort);
                return false;
            }
            m_IsClient = true;
            Engine.AddTicker(this);
            return true;
        }

        bool Check(string what)
        {
            if (!m_Initialized) Debug.LogError("NetworkDiscovery " + what + " not initialized");
            else if (running) Debug.LogError("NetworkDiscovery " + what + " already started");
            return m_Initialized && !running;
        }

        public void StopBroadcast()
        {
            if (!running)
            {
                Debug.LogError("NetworkDiscovery StopBroadcast not started");
                return;
            }
            m_Socket.Close();
            m_Socket = null;
            m_IsServer = m_IsClient = m_Initialized = false;
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }

        internal override bool EngineTick()
        {
            if (!running) return false;
            try
            {
                if (m_IsServer && Time.unscaledTime >= m_NextSend)
                {
                    m_NextSend = Time.unscaledTime + broadcastInterval / 1000f;
                    byte[] beacon = Encoding.UTF8.GetBytes(broadcastKey + ":" + broadcastVersion + ":" + broadcastData);
                    for (int port = broadcastPort; port < broadcastPort + Ports; port++)
                        m_Socket.Send(beacon, beacon.Length, new IPEndPoint(IPAddress.Loopback, port));
                }
                while (m_IsClient && m_Socket.Available > 0)
                {
                    IPEndPoint from = null;
                    string[] beacon = Encoding.UTF8.GetString(m_Socket.Receive(ref from)).Split(new[] { ':' }, 3);
                    if (beacon.Length == 3 && beacon[0] == broadcastKey.ToString() && beacon[1] == broadcastVersion.ToString())
                        OnReceivedBroadcast(from.Address.ToString(), beacon[2]);
                }
            }
            catch (SocketException) { }
            return running;
        }

        internal override void EngineDestroy()
        {
            base.EngineDestroy();
            if (running) StopBroadcast();
        }
    }
}
