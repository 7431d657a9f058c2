// Stand-in for the Unity engine: WWW URL escaping.
using System;
using System.Text;

namespace UnityEngine
{
    public class WWW
    {
        /// <summary>Form-style escaping: letters, digits and "-_.*" stay, space becomes '+', the rest %xx of the UTF-8 bytes.</summary>
        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            StringBuilder sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(((int)b).ToString("x2"));
            }
            return sb.ToString();
        }

        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }

        public static string UnEscapeURL(string s, Encoding e)
        {
            return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }
}
