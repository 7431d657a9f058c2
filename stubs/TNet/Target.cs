// Stand-in for the TNet networking library: Target, who receives a remote function call.
namespace TNet
{
    public enum Target : byte
    {
        /// <summary>Everyone in the channel, the sender included.</summary>
        All = 0,
        /// <summary>Everyone in the channel, the sender included; the call is also saved and replayed to players who join later.</summary>
        AllSaved = 1,
        /// <summary>Everyone in the channel but the sender.</summary>
        Others = 2,
        /// <summary>Everyone in the channel but the sender; the call is also saved and replayed to players who join later.</summary>
        OthersSaved = 3,
        /// <summary>The channel's host, which may be the sender itself.</summary>
        Host = 4,
    }
}
