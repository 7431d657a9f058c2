// The host's placeholder prefabs: a script on a blank object whose unassigned serialized references are filled by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Assets.Game.Scripts;
using Assets.Game.Scripts.Map.BombObject;
using Assets.Game.Scripts.Map.FlyObject;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.UI;
using ELROREL.Component;
using Object = UnityEngine.Object;

namespace Play
{
    /// <summary>
    /// What a prefab made in the editor would carry, made in code: each serialized reference field the designer would have set
    /// (public or [SerializeField], not [HideInInspector]) that is still empty gets a blank child named after the field, carrying
    /// the field's component; a prefab field gets a placeholder prefab carrying the component the code asks of its copies.
    /// </summary>
    public static class Placeholders
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 4;

        public static readonly Assembly GameAssembly = typeof(GlobalRes).Assembly;

        /// <summary>Prefab fields whose copies are asked for a component that their name does not say.</summary>
        static readonly Dictionary<string, Type> PrefabComponents = new Dictionary<string, Type>
        {
            { "prefab_FlyObject", typeof(FlyStone) },
            { "bomb", typeof(Bomb) },
            { "bombEffect", typeof(BombEffect) },
        };

        /// <summary>Array fields whose length the code relies on (UIClassicMode numbers its five modes 0..4).</summary>
        static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int>
        {
            { "modes", 5 },
        };

        /// <summary>Fields pointing back at the screen that owns them: set to that owner when there is one, else left for the code.</summary>
        static readonly HashSet<string> BackReferences = new HashSet<string> { "uiDub", "shop", "uiCarBox", "uiGoldBox", "parent", "flyManager" };

        /// <summary>Component fields that sit on the owner's own object rather than on a child.</summary>
        static readonly HashSet<string> OnOwner = new HashSet<string> { "myUIButton" };

        /// <summary>Work a type needs before the generic fill (fields set this way are then left alone), and after it.</summary>
        static readonly Dictionary<Type, Action<Component>> Prefills = new Dictionary<Type, Action<Component>>();
        static readonly Dictionary<Type, Action<Component>> Fixups = new Dictionary<Type, Action<Component>>();

        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

        /// <summary>Host: extra work for a script type before its fields are filled.</summary>
        public static void SetPrefill(Type type, Action<Component> prefill)
        {
            Prefills[type] = prefill;
        }

        /// <summary>Host: extra work for a script type once its fields are filled.</summary>
        public static void SetFixup(Type type, Action<Component> fixup)
        {
            Fixups[type] = fixup;
        }

        /// <summary>Forgets the prefabs made so far (a new boot makes them again).</summary>
        public static void Clear()
        {
            _prefabs.Clear();
        }

        // ---------------------------------------------------------------- prefabs

        /// <summary>A prefab asset named name carrying script, its fields filled.</summary>
        public static GameObject Prefab(string name, Type script)
        {
            GameObject go = Engine.NewPrefab(name);
            if (script != null)
            {
                Component c = go.GetComponent(script) ?? go.AddComponent(script);
                Fill(c);
            }
            return go;
        }

        /// <summary>One shared prefab per key carrying script (its fields filled), or a blank one when script is null.</summary>
        public static GameObject SharedPrefab(string key, Type script)
        {
            GameObject go;
            if (_prefabs.TryGetValue(key, out go) && go != null) return go;
            go = Engine.NewPrefab(key);
            _prefabs[key] = go;
            if (script != null) Fill(go.GetComponent(script) ?? go.AddComponent(script));
            return go;
        }

        /// <summary>A blank effect prefab: instantiated copies remove themselves after a second.</summary>
        public static GameObject Effect(string name)
        {
            GameObject go;
            if (_prefabs.TryGetValue(name, out go) && go != null) return go;
            go = SharedPrefab(name, null);
            go.AddComponent<LifeTimer>().time = 1f;
            return go;
        }

        /// <summary>Every UIBase screen of the game registered at Resources "UI/&lt;path&gt;": its namespace under
        /// Assets.Game.Scripts.UI plus its class name.</summary>
        public static void RegisterScreens()
        {
            const string root = "Assets.Game.Scripts.UI";
            foreach (Type t in GameAssembly.GetTypes())
            {
                if (t.IsAbstract || !typeof(UIBase).IsAssignableFrom(t) || t.Namespace == null || !t.Namespace.StartsWith(root)) continue;
                string sub = t.Namespace.Substring(root.Length).Trim('.').Replace('.', '/');
                string path = "UI/" + (sub.Length > 0 ? sub + "/" : "") + t.Name;
                GameObject prefab = Prefab(t.Name, t);
                Screens.Layout(prefab, t);
                Resources.Register(path, prefab);
            }
        }

        // ---------------------------------------------------------------- fill

        /// <summary>Fills the unassigned serialized fields of a script (and of the scripts it gets on its children).</summary>
        public static void Fill(Component c)
        {
            Fill(c, 0);
        }

        static void Fill(Component c, int depth)
        {
            Action<Component> prefill;
            for (Type t = c.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
                if (Prefills.TryGetValue(t, out prefill)) prefill(c);

            for (Type t = c.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (f.IsDefined(typeof(HideInInspector), false)) continue;
                    object value = MakeValue(f, f.GetValue(c), c, depth);
                    if (value != null) f.SetValue(c, value);
                }
            }

            Action<Component> fixup;
            for (Type t = c.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
                if (Fixups.TryGetValue(t, out fixup)) fixup(c);
        }

        /// <summary>The value an empty field gets, or null to leave it as it is.</summary>
        static object MakeValue(FieldInfo f, object current, Component owner, int depth)
        {
            Type t = f.FieldType;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if ((current as Object) != null) return null;
                return Make(t, f.Name, owner, depth);
            }
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Type et = t.GetElementType();
                Array arr = current as Array;
                if (arr != null && arr.Length > 0) return null;
                if (!typeof(Object).IsAssignableFrom(et))
                    return arr == null && IsSerializableClass(et) ? Array.CreateInstance(et, 0) : null;
                int n;
                if (!ArraySizes.TryGetValue(f.Name, out n)) n = 3;
                List<object> items = new List<object>();
                for (int i = 0; i < n; i++)
                {
                    object item = Make(et, f.Name + "_" + i, owner, depth);
                    if (item != null) items.Add(item);
                }
                Array r = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) r.SetValue(items[i], i);
                return r;
            }
            if (current != null) return null;
            if (t == typeof(string)) return "";
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (IsSerializableClass(t)) return Activator.CreateInstance(t);
            return null;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.Assembly == GameAssembly && t.IsSerializable && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
        }

        /// <summary>A blank object, child or prefab of the type asked, named after the field.</summary>
        static object Make(Type t, string name, Component owner, int depth)
        {
            Transform parent = owner.transform;
            if (t == typeof(GameObject))
            {
                Type script;
                if (IsEffectField(name)) return Effect(name.StartsWith("Effect_", StringComparison.Ordinal) ? name : "Effect_" + name);
                if (IsPrefabField(name, out script)) return script == null ? SharedPrefab(name, null) : SharedPrefab(script.Name, script);
                GameObject child = Child(parent, name);
                // NGUI names its sprites spr_…: the blank child carries one, so the screen shows it.
                if (name.StartsWith("spr_", StringComparison.Ordinal)) child.AddComponent<UISprite>();
                return child;
            }
            if (t == typeof(Transform)) return Child(parent, name).transform;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (typeof(PlayerObject).IsAssignableFrom(t)) return null;
                if (t.Assembly == GameAssembly)
                {
                    for (Transform p = parent; p != null; p = p.parent)
                    {
                        Component up = p.GetComponent(t);
                        if (up != null) return up;
                    }
                    if (BackReferences.Contains(name)) return null;
                }
                Type concrete = Concrete(t);
                if (concrete == null || depth >= MaxDepth) return null;
                // A button script sits on the button object it is named after (uibut_X or uibutton_X on but_X).
                string stem = name.StartsWith("uibut_", StringComparison.Ordinal) ? name.Substring(6)
                    : name.StartsWith("uibutton_", StringComparison.Ordinal) ? name.Substring(9) : null;
                Transform button = stem != null ? parent.Find("but_" + stem) : null;
                GameObject go = OnOwner.Contains(name) ? owner.gameObject : button != null ? button.gameObject : Child(parent, name);
                Component c = go.GetComponent(concrete) ?? go.AddComponent(concrete);
                if (c != null && concrete.Assembly == GameAssembly) Fill(c, depth + 1);
                return c;
            }
            if (t == typeof(AudioClip)) return AudioClip.Create(name, 4410, 1, 44100, false);
            if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(1, 1) { name = name };
            if (t == typeof(TextAsset)) return new TextAsset(name) { name = name };
            if (t == typeof(Shader)) return Shader.Find(name);
            if (t == typeof(Material)) return new Material(Shader.Find("Standard")) { name = name };
            if (typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract) return ScriptableObject.CreateInstance(t);
            return null;
        }

        static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            if (t == typeof(Collider)) return typeof(BoxCollider);
            if (t == typeof(Renderer)) return typeof(MeshRenderer);
            if (t == typeof(UITweener)) return typeof(TweenPosition);
            return null;
        }

        static bool IsEffectField(string name)
        {
            return name.StartsWith("effect", StringComparison.OrdinalIgnoreCase) || name.StartsWith("Effect_", StringComparison.Ordinal);
        }

        /// <summary>A field holding a prefab that the code instantiates; script: the component its copies are asked for.</summary>
        static bool IsPrefabField(string name, out Type script)
        {
            if (PrefabComponents.TryGetValue(name, out script)) return true;
            string stem = null;
            foreach (string prefix in new[] { "prefab_", "Prefab_", "pre_", "prefab" })
                if (name.StartsWith(prefix, StringComparison.Ordinal)) { stem = name.Substring(prefix.Length); break; }
            if (stem == null) return false;
            script = FindScript(stem);
            return true;
        }

        /// <summary>The game's script class of that simple name, if any.</summary>
        public static Type FindScript(string name)
        {
            foreach (Type t in GameAssembly.GetTypes())
                if (t.Name == name && !t.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(t)) return t;
            return null;
        }

        /// <summary>A blank child; one named like a button (but_…) gets a trigger box so it counts as pressable.</summary>
        public static GameObject Child(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            if (name.StartsWith("but_", StringComparison.Ordinal))
                go.AddComponent<BoxCollider>().isTrigger = true;
            return go;
        }
    }
}
