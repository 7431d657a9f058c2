// Stand-in for the TNet networking library: ServerList, the game servers known from the lobby.
using System.Net;

namespace TNet
{
    public class ServerList
    {
        public class Entry
        {
            public string name;
            public int playerCount;
            public IPEndPoint internalAddress;
            public IPEndPoint externalAddress;
        }

        /// <summary>The listed servers. An entry (and its address objects) stays the same object for
        /// as long as its server stays listed; name and playerCount are updated in place.</summary>
        public List<Entry> list = new List<Entry>();
    }
}
