// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (coroutines, Invoke, messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal bool m_Awoken;   // first activation done (Awake for scripts)
        [NonSerialized] internal bool m_Live;     // enabled and active in a scene (OnEnable done)

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }

        public override string name
        {
            get { return (object)m_GameObject == null ? "" : m_GameObject.name; }
            set { if ((object)m_GameObject != null) m_GameObject.name = value; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

        // Component wants to be live when its object is active (Behaviour adds enabled).
        internal virtual bool WantsLive { get { return true; } }

        // Engine hooks for built-in components.
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
        internal virtual bool EngineTick() { return false; }   // once a frame after Update while registered; false to stop

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return m_GameObject.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public T GetComponentInParent<T>(bool includeInactive) { return m_GameObject.GetComponentInParent<T>(includeInactive); }
        public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName) { m_GameObject.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { m_GameObject.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if ((object)m_GameObject != null && !destroyed) Engine.Refresh(this);
            }
        }

        internal override bool WantsLive { get { return m_Enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Started;
        [NonSerialized] internal ScriptInfo m_Info;

        internal ScriptInfo Info { get { return m_Info ?? (m_Info = ScriptInfo.Get(GetType())); } }

        internal override void EngineAwake()
        {
            Engine.Call(this, Info.Awake);
            Engine.QueueStart(this);
        }

        internal override void EngineEnable() { Engine.Call(this, Info.OnEnable); }
        internal override void EngineDisable() { Engine.Call(this, Info.OnDisable); }
        internal override void EngineDestroy() { Engine.Call(this, Info.OnDestroy); }

        public static void print(object message) { Debug.Log(message); }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || !m_GameObject.IsLiveActive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = ScriptInfo.FindMethod(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (destroyed || !m_GameObject.IsLiveActive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            IEnumerator routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(routine); }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }

        // ---- Invoke ----

        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
        public void CancelInvoke() { Invokes.Cancel(this, null); }
        public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
        public bool IsInvoking() { return Invokes.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Invokes.IsInvoking(this, methodName); }
    }

    // Lifecycle methods a script declares, found once per type.
    internal sealed class ScriptInfo
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, ScriptInfo> _cache = new Dictionary<Type, ScriptInfo>();
        static readonly Dictionary<string, MethodInfo> _found = new Dictionary<string, MethodInfo>();

        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit;

        public static ScriptInfo Get(Type t)
        {
            lock (_cache)
            {
                ScriptInfo info;
                if (_cache.TryGetValue(t, out info)) return info;
                info = new ScriptInfo();
                info.Awake = Find(t, "Awake");
                info.OnEnable = Find(t, "OnEnable");
                info.Start = Find(t, "Start");
                info.Update = Find(t, "Update");
                info.FixedUpdate = Find(t, "FixedUpdate");
                info.LateUpdate = Find(t, "LateUpdate");
                info.OnGUI = Find(t, "OnGUI");
                info.OnDisable = Find(t, "OnDisable");
                info.OnDestroy = Find(t, "OnDestroy");
                info.OnApplicationQuit = Find(t, "OnApplicationQuit");
                _cache[t] = info;
                return info;
            }
        }

        // A parameterless method declared by the script or a base class below MonoBehaviour.
        static MethodInfo Find(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (m != null && !m.IsGenericMethodDefinition) return m;
            }
            return null;
        }

        // A method for SendMessage / Invoke / StartCoroutine(string): with one parameter that takes the
        // value when one is given, else without parameters (or one optional/reference parameter).
        public static MethodInfo FindMethod(Type type, string name, object value)
        {
            string key = type.AssemblyQualifiedName + "|" + name + "|" + (value == null ? "" : value.GetType().FullName);
            lock (_found)
            {
                MethodInfo cached;
                if (_found.TryGetValue(key, out cached)) return cached;
                MethodInfo best = null;
                for (Type t = type; t != null && best == null && t != typeof(object); t = t.BaseType)
                {
                    MethodInfo noArg = null, oneArg = null;
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        ParameterInfo[] ps = m.GetParameters();
                        if (ps.Length == 0) noArg = m;
                        else if (ps.Length == 1)
                        {
                            Type pt = ps[0].ParameterType;
                            if (value != null ? pt.IsInstanceOfType(value) : !pt.IsValueType) oneArg = m;
                        }
                    }
                    best = value != null ? (oneArg ?? noArg) : (noArg ?? oneArg);
                }
                _found[key] = best;
                return best;
            }
        }
    }

    // SendMessage delivery to the scripts of one object.
    internal static class Messages
    {
        public static bool Send(GameObject go, string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            if (!Object.IsAlive(go)) return false;
            bool found = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.destroyed) continue;
                MethodInfo m = ScriptInfo.FindMethod(mb.GetType(), methodName, hasValue ? value : null);
                if (m == null) continue;
                found = true;
                object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
                try
                {
                    m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e, mb);
                }
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            return found;
        }
    }
}
