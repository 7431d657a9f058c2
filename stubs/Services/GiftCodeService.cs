// Stand-in for the gift-code server: answers from the code table in giftcodes.txt beside this assembly and keeps the
// redeemed codes in giftcodes-used.txt in Application.persistentDataPath, as the server keeps them across restarts.
using System;
using System.Collections.Generic;
using System.IO;

namespace Services
{
    public static class GiftCodeService
    {
        public const string FILE_NAME = "giftcodes.txt";
        public const string USED_FILE_NAME = "giftcodes-used.txt";

        private static Dictionary<string, string[]> _codes;
        private static HashSet<string> _used;

        /// <summary>Tests: forgets which codes were redeemed (and their file) and reads the table again.</summary>
        public static void Reset()
        {
            File.Delete(usedPath());
            _codes = null;
        }

        /// <summary>Tests: adds or replaces a code in the table.</summary>
        public static void SetCode(string code, string status, string data)
        {
            getCodes()[code.Trim().ToUpperInvariant()] = new string[] { status, data ?? string.Empty };
        }

        /// <summary>
        /// Calls back (status, data). A listed code answers its status and data; a status-0 code
        /// answers "6" (used by you) once redeemed; any other code answers "1" (code error).
        /// </summary>
        public static void Submit(string code, Action<string, string> callback)
        {
            string key = code == null ? string.Empty : code.Trim().ToUpperInvariant();
            string[] entry;
            if (!getCodes().TryGetValue(key, out entry))
            {
                callback("1", string.Empty);
            }
            else if (entry[0] == "0" && _used.Contains(key))
            {
                callback("6", string.Empty);
            }
            else
            {
                if (entry[0] == "0" && _used.Add(key))
                    File.AppendAllText(usedPath(), key + "\n");
                callback(entry[0], entry[1]);
            }
        }

        private static Dictionary<string, string[]> getCodes()
        {
            if (_codes != null)
                return _codes;
            _codes = new Dictionary<string, string[]>();
            _used = new HashSet<string>(File.Exists(usedPath()) ? File.ReadAllLines(usedPath()) : new string[0]);
            string path = Path.Combine(Path.GetDirectoryName(typeof(GiftCodeService).Assembly.Location), "Services", FILE_NAME);
            if (!File.Exists(path))
                return _codes;
            foreach (string line in File.ReadAllLines(path))
            {
                // CODE|status|data; blank lines and lines starting with # are skipped.
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                    continue;
                string[] parts = line.Split('|');
                if (parts.Length < 2)
                    continue;
                _codes[parts[0].Trim().ToUpperInvariant()] = new string[] { parts[1].Trim(), parts.Length > 2 ? parts[2].Trim() : string.Empty };
            }
            return _codes;
        }

        private static string usedPath()
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, USED_FILE_NAME);
        }
    }
}
