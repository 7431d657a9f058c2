// Stand-in for the Unity engine: Instantiate's deep copy of a GameObject tree and its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable SYSLIB0050 // the serializable flags are read as Unity reads them

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly MethodInfo _memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static Object Instantiate(Object original, Transform parent, bool worldSpace, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if ((object)srcGo == null && original is Component) srcGo = ((Component)original).m_GameObject;
            if ((object)srcGo == null)
            {
                Object copy = original is Material ? new Material((Material)original) : original.CloneShallow();
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(srcGo, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            root.m_Name = srcGo.name + "(Clone)";

            Transform src = srcGo.m_Transform, rt = root.m_Transform;
            if ((object)parent != null && !parent.destroyed)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
                if (setPose) { rt.position = pos; rt.rotation = rot; }
                else if (worldSpace) { rt.position = src.position; rt.rotation = src.rotation; }
            }
            else if (setPose)
            {
                rt.m_LocalPosition = pos;
                rt.m_LocalRotation = Quaternion.Normalize(rot);
            }
            else if ((object)src.m_Parent != null)
            {
                rt.m_LocalPosition = src.position;
                rt.m_LocalRotation = src.rotation;
            }

            Engine.RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.m_Tag = src.m_Tag;
            dst.m_Layer = src.m_Layer;
            dst.isStatic = src.isStatic;
            map[src] = dst;
            Transform st = src.m_Transform, dt = dst.m_Transform;
            map[st] = dt;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            foreach (Component c in src.m_Components)
            {
                if (c.destroyed || c is Transform) continue;
                Component nc = Engine.CreateComponent(c.GetType());
                nc.m_GameObject = dst;
                dst.m_Components.Add(nc);
                if (nc is MonoBehaviour) Engine.RegisterScript((MonoBehaviour)nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cd = CloneTree(child.m_GameObject, map, pairs);
                cd.m_Transform.m_Parent = dt;
                dt.m_Children.Add(cd.m_Transform);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, Remap(f.GetValue(src), map, 0));
        }

        // Fields a copy carries: for the engine's own types every field that is not [NonSerialized];
        // for scripts and other types Unity's rule: public or [SerializeField], of a type Unity serializes.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (_fieldCache)
            {
                FieldInfo[] cached;
                if (_fieldCache.TryGetValue(type, out cached)) return cached;
                List<FieldInfo> r = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    bool engineType = t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                    foreach (FieldInfo f in t.GetFields(Fields))
                    {
                        if (f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (engineType)
                        {
                            r.Add(f);
                            continue;
                        }
                        if (f.IsInitOnly) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) && !f.IsDefined(typeof(SerializeReference), false)) continue;
                        // Interface and abstract field types are rejected here even when the field
                        // has [SerializeReference], so such fields are not copied; Unity does
                        // serialize those fields under that attribute.
                        if (!IsSerializableType(f.FieldType, true)) continue;
                        r.Add(f);
                    }
                }
                cached = r.ToArray();
                _fieldCache[type] = cached;
                return cached;
            }
        }

        internal static bool IsSerializableType(Type t, bool allowContainer)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowContainer && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowContainer && IsSerializableType(t.GetGenericArguments()[0], false);
            if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static object Remap(object value, Dictionary<object, object> map, int depth)
        {
            // A null field of a plain serializable class stays null in the copy; Unity's
            // serializer does not keep null for such classes and gives the copy a new instance
            // instead.
            if (value == null) return null;
            Object uo = value as Object;
            if ((object)uo != null)
            {
                object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : value;
            }
            Type t = value.GetType();
            // A struct is returned as it stands, so Object references held inside a serialized
            // struct, including struct elements of arrays, still point at the originals; Unity
            // remaps such references to the clones like any other reference.
            if (t.IsValueType || value is string || value is Type) return value;
            if (depth > 10) return value;
            Array arr = value as Array;
            if (arr != null)
            {
                Array copy = (Array)arr.Clone();
                if (!t.GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)value;
                IList copy = (IList)Activator.CreateInstance(t, src.Count);
                foreach (object item in src) copy.Add(Remap(item, map, depth + 1));
                return copy;
            }
            if (value is IDictionary && t.IsGenericType)
            {
                IDictionary src = (IDictionary)value;
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in src) copy[e.Key] = Remap(e.Value, map, depth + 1);
                return copy;
            }
            if ((t.Attributes & TypeAttributes.Serializable) != 0 && (t.Namespace == null || !t.Namespace.StartsWith("System")))
            {
                // The copy starts as a member-wise clone, so fields that are not serialized keep
                // the original's values; Unity builds the copy from serialized data alone, so
                // those fields would get the type's defaults instead.
                object copy = _memberwiseClone.Invoke(value, null);
                foreach (FieldInfo f in SerializedFields(t))
                    f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }
    }
}
