// Stand-in for the Unity engine: GameObject (components, activation, tags, Find, messages).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal string m_Tag = "Untagged";
        [NonSerialized] internal int m_Layer;
        [NonSerialized] internal bool m_IsAsset;      // root of a prefab asset: never live
        [NonSerialized] internal bool m_DontDestroy;  // root kept by DontDestroyOnLoad

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            m_Name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.RegisterGameObject(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        public string tag
        {
            get { return m_Tag; }
            // Any non-empty string is stored as the tag, while Unity throws for a tag that is not
            // defined in its tag manager. Null or empty becomes "Untagged" here.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public int layer
        {
            get { return m_Layer; }
            // Any int is stored, while Unity accepts only layers 0 to 31 and logs an error for any
            // other value.
            set { m_Layer = value; }
        }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public bool isStatic { get; set; }

        public Scene scene
        {
            // Every object whose root is not kept by DontDestroyOnLoad reports the active scene
            // here, even a prefab asset or an object in another loaded scene. Unity reports the
            // scene the object actually belongs to.
            get { return m_Transform.root.gameObject.m_DontDestroy ? new Scene("DontDestroyOnLoad", -1) : SceneManager.GetActiveScene(); }
        }

        // Live: in a scene (not under a prefab asset) and not destroyed.
        internal bool IsAsset { get { return m_Transform.root.gameObject.m_IsAsset; } }
        internal bool IsLiveActive { get { return !destroyed && activeInHierarchy && !IsAsset; } }

        public void SetActive(bool value)
        {
            if (destroyed || m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.RefreshTree(this);
        }

        public bool CompareTag(string t) { return m_Tag == t; }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType, true);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (!c.destroyed && c is T) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> r = new List<T>();
            GetComponents(r);
            return r.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
                if (!c.destroyed && c is T) results.Add((T)(object)c);
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> r = new List<Component>();
            foreach (Component c in m_Components)
                if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
            return r.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component own = GetComponent(type);
            if (own != null) return own;
            foreach (Transform child in m_Transform.m_Children)
            {
                if (!includeInactive && !child.m_GameObject.m_ActiveSelf) continue;
                Component c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> r = new List<T>();
            GetComponentsInChildren(includeInactive, r);
            return r.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            if (!includeInactive && !activeInHierarchy) return;
            CollectInChildren(this, includeInactive, results);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> r = new List<Component>();
            foreach (Component c in GetComponentsInChildren<Component>(includeInactive))
                if (type.IsInstanceOfType(c)) r.Add(c);
            return r.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> results)
        {
            foreach (Component c in go.m_Components)
                if (!c.destroyed && c is T) results.Add((T)(object)c);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                if (!includeInactive && !child.m_GameObject.m_ActiveSelf) continue;
                CollectInChildren(child.m_GameObject, includeInactive, results);
            }
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            Component c = GetComponentInParent(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                Component c = t.m_GameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> r = new List<T>();
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                foreach (Component c in t.m_GameObject.m_Components)
                    if (!c.destroyed && c is T) r.Add((T)(object)c);
            }
            return r.ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }

        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                any |= Messages.Send(t.m_GameObject, methodName, value, value != null, SendMessageOptions.DontRequireReceiver);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = Broadcast(this, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            bool any = Messages.Send(go, methodName, parameter, parameter != null, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.activeInHierarchy) any |= Broadcast(child.m_GameObject, methodName, parameter);
            return any;
        }

        // ---- statics ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool absolute = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.m_Transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.m_Parent;
                    if ((object)t == null || t.m_GameObject.name != parts[i]) { ok = false; break; }
                }
                if (ok && absolute && (object)t.m_Parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.activeInHierarchy && go.m_Tag == tag) return go;
            return null;
        }
    }
}
