// Stand-in for the Unity networking library: the attributes its code generator reads (read here by reflection).
using System;

namespace UnityEngine.Networking
{
    /// <summary>A field the server sends to every client whenever its value changes.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { }

    /// <summary>A method a client asks the server to run (sent with SendCommandInternal).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { }

    /// <summary>A method the server asks every client to run (sent with SendRPCInternal).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    /// <summary>Marks a callback that runs on the server only; with no code generator the method itself must check NetworkServer.active.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerCallbackAttribute : Attribute { }
}
