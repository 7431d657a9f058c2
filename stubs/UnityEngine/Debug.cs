// Stand-in for the Unity engine: Debug logging to standard output, UnityException.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object _lock = new object();

        /// <summary>
        /// Every message goes to standard output with a plain prefix, and the context objects
        /// passed below are ignored, unlike Unity, which writes to its own log and console and uses
        /// the context to point at the object.
        /// </summary>
        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Error || type == LogType.Exception ? "Error: "
                : type == LogType.Warning ? "Warning: " : type == LogType.Assert ? "Assertion failed: " : "";
            lock (_lock) Console.Out.WriteLine(prefix + text);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, Describe(exception)); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, Describe(exception)); }

        // "Type: message" and the script's stack, without the engine's reflection frames.
        static string Describe(Exception e)
        {
            if (e == null) return "Null";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(e.GetType().Name).Append(": ").Append(e.Message);
            foreach (string line in (e.StackTrace ?? "").Split('\n'))
            {
                string l = line.TrimEnd('\r');
                if (l.Length == 0 || l.Contains("InvokeStub_") || l.Contains("System.Reflection.") || l.Contains("UnityEngine.Engine.Call")) continue;
                sb.Append('\n').Append(l);
            }
            if (e.InnerException != null) sb.Append("\n---> ").Append(Describe(e.InnerException));
            return sb.ToString();
        }

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, ""); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }

        /// <summary>
        /// These draw nothing here; Unity draws the line or ray in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }
}
