// Stand-in for the TNet networking library: TNServerInstance, the game server run inside the hosting game.
namespace TNet
{
    /// <summary>
    /// Runs the relay game server in this process on 127.0.0.1:tcpPort and, if a lobby port is given,
    /// keeps it listed in the lobby on 127.0.0.1:lobbyPort under serverName. Everything goes over TCP:
    /// the UDP port, the server file, the lobby type and port opening are accepted and not used.
    /// </summary>
    public static class TNServerInstance
    {
        public enum Type
        {
            Udp,
            Tcp,
        }

        private static readonly object s_lock = new object();
        private static GameServer s_server;
        private static LobbyRegistrar s_registrar;
        private static volatile string s_serverName = "Game Server";

        public static bool isActive
        {
            get
            {
                GameServer s = s_server;
                return s != null && s.isActive;
            }
        }

        /// <summary>The name the lobby lists this server under.</summary>
        public static string serverName
        {
            get { return s_serverName; }
            set { s_serverName = value; }
        }

        /// <summary>The TCP port the running server listens on, or 0.</summary>
        public static int listeningPort
        {
            get
            {
                GameServer s = s_server;
                return s != null && s.isActive ? s.port : 0;
            }
        }

        public static bool Start(int tcpPort)
        {
            return Start(tcpPort, 0, 0, null, Type.Tcp, false);
        }

        public static bool Start(int tcpPort, int udpPort, int lobbyPort, string fileName, Type type, bool openPort)
        {
            lock (s_lock)
            {
                StopLocked();
                GameServer server = new GameServer();
                if (!server.Start(tcpPort))
                {
                    UnityEngine.Debug.LogError("[TNet] Unable to start the server on port " + tcpPort);
                    return false;
                }
                s_server = server;
                if (lobbyPort > 0)
                {
                    s_registrar = new LobbyRegistrar(lobbyPort, server);
                }
                return true;
            }
        }

        public static void Stop()
        {
            lock (s_lock)
            {
                StopLocked();
            }
        }

        private static void StopLocked()
        {
            if (s_registrar != null)
            {
                s_registrar.Stop();
                s_registrar = null;
            }
            if (s_server != null)
            {
                s_server.Stop();
                s_server = null;
            }
        }
    }
}
