// Stand-in for the Unity engine: Resources (host-registered assets, text files beside the game), TextAsset, ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv" };

        /// <summary>Host: the asset that Load(path) returns. A GameObject becomes a prefab asset (it never runs).</summary>
        public static void Register(string path, Object asset)
        {
            path = Normalize(path);
            GameObject go = asset as GameObject;
            if ((object)go != null && (object)go.m_Transform.m_Parent == null && !go.m_IsAsset)
            {
                go.m_IsAsset = true;
                Engine.RefreshTree(go);
            }
            if ((object)asset != null && string.IsNullOrEmpty(asset.m_Name))
                asset.m_Name = path.Substring(path.LastIndexOf('/') + 1);
            s_Assets[path] = asset;
        }

        static string Normalize(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim('/');
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            Object asset;
            if (s_Assets.TryGetValue(path, out asset) && Object.IsAlive(asset))
            {
                if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
                GameObject go = asset as GameObject;
                if ((object)go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
                    return go.GetComponent(systemTypeInstance);
                return null;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string baseFile = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                foreach (string ext in s_TextExtensions)
                {
                    string file = baseFile + ext;
                    if (File.Exists(file))
                    {
                        TextAsset ta = new TextAsset(File.ReadAllBytes(file));
                        ta.m_Name = Path.GetFileNameWithoutExtension(file);
                        return ta;
                    }
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = Normalize(path);
            List<T> r = new List<T>();
            foreach (KeyValuePair<string, Object> kv in s_Assets)
                if ((path.Length == 0 || kv.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)) && kv.Value is T) r.Add((T)kv.Value);
            return r.ToArray();
        }

        /// <summary>
        /// Unloads nothing and returns a fresh operation. In Unity this frees assets that are no
        /// longer referenced, while s_Assets here keeps every registered asset until ResetState.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void ResetState() { s_Assets.Clear(); }
    }

    public class TextAsset : Object
    {
        byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

        public string text
        {
            get
            {
                using (StreamReader r = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true)) return r.ReadToEnd();
            }
        }

        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in a.GetTypes())
                    if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            return null;
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.m_Name = "";
            Call(so, "Awake");
            Call(so, "OnEnable");
            return so;
        }

        static void Call(ScriptableObject so, string name)
        {
            for (Type t = so.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { m.Invoke(so, BindingFlags.DoNotWrapExceptions, null, null, null); }
                catch (Exception e) { Debug.LogException(e, so); }
                return;
            }
        }
    }
}
