// Stand-in for the Unity engine: the legacy Network.player address (the loopback address the LAN stand-in uses).
namespace UnityEngine
{
    public struct NetworkPlayer
    {
        public string ipAddress { get { return "127.0.0.1"; } }
    }

    public static class Network
    {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    }
}
