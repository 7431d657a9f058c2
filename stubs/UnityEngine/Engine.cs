// Stand-in for the Unity engine: the player loop the host drives (frames, lifecycle, destroys, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Host side of the engine: the program or a test calls Step once per frame.
    /// </summary>
    public static class Engine
    {
        struct PendingDestroy
        {
            public Object obj;
            public double time;
        }

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<MonoBehaviour> _scripts = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> _startQueue = new List<MonoBehaviour>();
        static readonly List<PendingDestroy> _destroys = new List<PendingDestroy>();
        static readonly List<Component> _tickers = new List<Component>();
        internal static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        internal static readonly List<string> _sceneOrder = new List<string>();
        static string _pendingScene;
        static bool _pendingAdditive;
        static readonly List<AsyncOperation> _pendingOps = new List<AsyncOperation>();
        static double _fixedAccum;
        static bool _dirty;

        /// <summary>Set by Application.Quit; the host ends its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Builder run by SceneManager.LoadScene(name) at the end of the frame.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!_scenes.ContainsKey(name)) _sceneOrder.Add(name);
            _scenes[name] = build;
        }

        /// <summary>Every live (scene) object, active or not; prefab assets are not listed.</summary>
        public static List<GameObject> AllGameObjects()
        {
            List<GameObject> r = new List<GameObject>(_objects.Count);
            foreach (GameObject go in _objects)
                if (!go.destroyed && !go.IsAsset) r.Add(go);
            return r;
        }

        /// <summary>A prefab asset root: it and everything parented under it never runs (no Awake, Update...).
        /// Instantiate makes live copies of it.</summary>
        public static GameObject NewPrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.m_IsAsset = true;
            return go;
        }

        // ---------------------------------------------------------------- frame

        /// <summary>One frame of dt seconds (unscaled).</summary>
        public static void Step(float dt)
        {
            if (dt < 0f || float.IsNaN(dt)) dt = 0f;
            Input.BeginFrame();
            Time.BeginFrame(dt);
            RunStarts();

            float fdt = Time.fixedDeltaTime;
            _fixedAccum += Time.s_Delta;
            while (fdt > 0f && _fixedAccum + 1e-6 >= fdt)
            {
                _fixedAccum -= fdt;
                Time.BeginFixed();
                try
                {
                    RunStarts();
                    foreach (MonoBehaviour mb in _scripts.ToArray())
                        if (mb.m_Live && mb.m_Started && !mb.destroyed && mb.Info.FixedUpdate != null) Call(mb, mb.Info.FixedUpdate);
                    try { Physics.Step(fdt); }
                    catch (Exception e) { Debug.LogException(e); }
                    Coroutines.Tick(Coroutines.Phase.Fixed);
                }
                finally
                {
                    Time.EndFixed();
                }
            }

            RunStarts();
            foreach (MonoBehaviour mb in _scripts.ToArray())
                if (mb.m_Live && mb.m_Started && !mb.destroyed && mb.Info.Update != null) Call(mb, mb.Info.Update);
            Coroutines.Tick(Coroutines.Phase.Update);
            Invokes.Tick();
            foreach (Component c in _tickers.ToArray())
            {
                bool keep;
                try { keep = !c.destroyed && c.EngineTick(); }
                catch (Exception e) { Debug.LogException(e, c); keep = false; }
                if (!keep) _tickers.Remove(c);
            }
            foreach (MonoBehaviour mb in _scripts.ToArray())
                if (mb.m_Live && mb.m_Started && !mb.destroyed && mb.Info.LateUpdate != null) Call(mb, mb.Info.LateUpdate);
            GUI.BeginFrame();
            // OnGUI runs once per frame here, unlike Unity, which calls it once for each GUI
            // event, at least for layout and repaint. So the labels and buttons returned by
            // GUI.Drawn come from this single pass.
            foreach (MonoBehaviour mb in _scripts.ToArray())
                if (mb.m_Live && mb.m_Started && !mb.destroyed && mb.Info.OnGUI != null) Call(mb, mb.Info.OnGUI);

            // end of frame
            ProcessDestroys();
            Coroutines.Tick(Coroutines.Phase.EndOfFrame);
            ProcessDestroys();
            if (_pendingScene != null)
            {
                string scene = _pendingScene;
                bool additive = _pendingAdditive;
                _pendingScene = null;
                LoadSceneNow(scene, additive);
                ProcessDestroys();
            }
            if (_dirty) Compact();
        }

        /// <summary>Tests: destroys every object and clears time, scenes, registered resources, input and GUI presses.</summary>
        public static void Reset()
        {
            for (int pass = 0; pass < 4 && _objects.Count > 0; pass++)
            {
                foreach (GameObject go in _objects.ToArray())
                    if (!go.destroyed && (object)go.m_Transform.m_Parent == null) DestroyNow(go);
                Compact();
            }
            foreach (GameObject go in _objects) go.destroyed = true;
            _objects.Clear();
            _scripts.Clear();
            _startQueue.Clear();
            _destroys.Clear();
            _tickers.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            _scenes.Clear();
            _sceneOrder.Clear();
            _pendingScene = null;
            _pendingOps.Clear();
            SceneManager.ResetState();
            Resources.ResetState();
            Input.ResetState();
            GUI.ResetState();
            Time.ResetState();
            AudioListener.ResetState();
            QualitySettings.ResetState();
            Microphone.ResetState();
            Physics.Reset();
            _fixedAccum = 0;
            _dirty = false;
            QuitRequested = false;
        }

        // ---------------------------------------------------------------- objects and components

        internal static void RegisterGameObject(GameObject go) { _objects.Add(go); }
        internal static void RegisterScript(MonoBehaviour mb) { _scripts.Add(mb); }

        internal static void AddTicker(Component c)
        {
            if (!_tickers.Contains(c)) _tickers.Add(c);
        }

        internal static Component AddComponent(GameObject go, Type type, bool honourRequire)
        {
            if (!Object.IsAlive(go))
            {
                Debug.LogError("AddComponent on a destroyed GameObject.");
                return null;
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + (type == null ? "null" : type.FullName));
                return null;
            }
            if (type == typeof(Transform)) return go.m_Transform;
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
                return null;
            }
            if (honourRequire)
            {
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (req != null && !req.IsAbstract && !req.IsInterface && go.GetComponent(req) == null)
                            AddComponent(go, req, true);
            }
            Component c = CreateComponent(type);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour) RegisterScript((MonoBehaviour)c);
            Refresh(c);
            return c;
        }

        internal static Component CreateComponent(Type type)
        {
            object o;
            try
            {
                o = Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            }
            return (Component)o;
        }

        // Brings a component's lifecycle in line with its object's state: Awake on first activation,
        // OnEnable / OnDisable when it becomes live or stops being live.
        internal static void Refresh(Component c)
        {
            if (c.destroyed) return;
            GameObject go = c.m_GameObject;
            if (!c.m_Awoken && go.IsLiveActive)
            {
                c.m_Awoken = true;
                c.EngineAwake();
                if (c.destroyed) return;
            }
            bool active = go.IsLiveActive;
            bool should = c.m_Awoken && active && c.WantsLive;
            if (should && !c.m_Live)
            {
                c.m_Live = true;
                c.EngineEnable();
            }
            else if (!should && c.m_Live)
            {
                c.m_Live = false;
                c.EngineDisable();
            }
            if (!active && c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.m_Components.ToArray()) Refresh(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) RefreshTree(child.m_GameObject);
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, mb);
                return null;
            }
        }

        internal static void QueueStart(MonoBehaviour mb) { _startQueue.Add(mb); }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100 && _startQueue.Count > 0; guard++)
            {
                MonoBehaviour[] batch = _startQueue.ToArray();
                _startQueue.Clear();
                List<MonoBehaviour> keep = new List<MonoBehaviour>();
                bool ran = false;
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.destroyed || mb.m_Started) continue;
                    if (!mb.m_Live) { keep.Add(mb); continue; }
                    mb.m_Started = true;
                    ran = true;
                    IEnumerator routine = Call(mb, mb.Info.Start) as IEnumerator;
                    if (routine != null && !mb.destroyed && mb.m_GameObject.IsLiveActive) Coroutines.Start(mb, routine, "Start");
                }
                _startQueue.InsertRange(0, keep);
                if (!ran) break;
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void QueueDestroy(Object obj, float t)
        {
            _destroys.Add(new PendingDestroy { obj = obj, time = Time.s_Time + Math.Max(0f, t) });
        }

        static void ProcessDestroys()
        {
            if (_destroys.Count == 0) return;
            PendingDestroy[] all = _destroys.ToArray();
            _destroys.Clear();
            List<PendingDestroy> later = new List<PendingDestroy>();
            foreach (PendingDestroy d in all)
            {
                if (d.obj.destroyed) continue;
                if (d.time <= Time.s_Time + 1e-9) DestroyNow(d.obj);
                else later.Add(d);
            }
            _destroys.InsertRange(0, later);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if ((object)go != null) { DestroyGameObject(go); return; }
            if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            Component c = o as Component;
            if ((object)c != null) { DestroyComponent(c); return; }
            o.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, all);
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c.m_Live && !c.destroyed) { c.m_Live = false; c.EngineDisable(); }
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c.m_Awoken && !c.destroyed) c.EngineDestroy();
            Transform p = go.m_Transform.m_Parent;
            if ((object)p != null) p.m_Children.Remove(go.m_Transform);
            foreach (GameObject g in all)
            {
                g.destroyed = true;
                foreach (Component c in g.m_Components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour) ForgetScript((MonoBehaviour)c);
                }
            }
            _dirty = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Live) { c.m_Live = false; c.EngineDisable(); }
            if (c.m_Awoken && !c.destroyed) c.EngineDestroy();
            if ((object)c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
            c.destroyed = true;
            if (c is MonoBehaviour) ForgetScript((MonoBehaviour)c);
            _dirty = true;
        }

        static void ForgetScript(MonoBehaviour mb)
        {
            Coroutines.StopAll(mb);
            Invokes.Cancel(mb, null);
        }

        static void Compact()
        {
            _objects.RemoveAll(g => g.destroyed);
            _scripts.RemoveAll(s => s.destroyed);
            _startQueue.RemoveAll(s => s.destroyed);
            _dirty = false;
        }

        // ---------------------------------------------------------------- scenes

        internal static void RequestScene(string name, bool additive, AsyncOperation op)
        {
            _pendingScene = name;
            _pendingAdditive = additive;
            if (op != null) _pendingOps.Add(op);
        }

        static void LoadSceneNow(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject go in _objects.ToArray())
                    if (!go.destroyed && (object)go.m_Transform.m_Parent == null && !go.m_IsAsset && !go.m_DontDestroy)
                        DestroyNow(go);
                Compact();
            }
            Scene scene = SceneManager.Activate(name, additive);
            Time.s_LevelStart = Time.s_Time;
            Action build;
            if (_scenes.TryGetValue(name, out build) && build != null)
            {
                try { build(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            // Every operation queued since the last load completes in this same frame, even one
            // requested for a scene that a later request replaced. Unity instead loads each
            // requested scene asynchronously over later frames.
            foreach (AsyncOperation op in _pendingOps.ToArray()) op.Finish();
            _pendingOps.Clear();
            SceneManager.RaiseLoaded(scene, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        }
    }
}
