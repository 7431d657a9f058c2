// Stand-in for the Unity engine: JsonUtility over public and [SerializeField] fields (System.Text.Json).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

#pragma warning disable SYSLIB0050 // the serializable flags are read as Unity reads them

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = MakeOptions(false);
        static readonly JsonSerializerOptions s_Pretty = MakeOptions(true);

        static JsonSerializerOptions MakeOptions(bool pretty)
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(UseUnityFields);
            return new JsonSerializerOptions
            {
                IncludeFields = true,
                WriteIndented = pretty,
                AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
                TypeInfoResolver = resolver,
            };
        }

        // Objects carry exactly the fields Unity serializes: public or [SerializeField], not [NonSerialized],
        // of a serializable type; properties are left out.
        static void UseUnityFields(JsonTypeInfo ti)
        {
            if (ti.Kind != JsonTypeInfoKind.Object) return;
            Type type = ti.Type;
            ti.Properties.Clear();
            HashSet<string> names = new HashSet<string>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject)) break;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    // Fields holding a UnityEngine.Object are dropped here, while Unity's ToJson
                    // writes them as an instance ID.
                    if (typeof(Object).IsAssignableFrom(f.FieldType) || !Cloner.IsSerializableType(f.FieldType, true)) continue;
                    if (!names.Add(f.Name)) continue;
                    FieldInfo field = f;
                    JsonPropertyInfo p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = o => field.GetValue(o);
                    p.Set = (o, v) => field.SetValue(o, v);
                    ti.Properties.Add(p);
                }
            }
            if (ti.CreateObject == null && !type.IsAbstract && !type.IsInterface)
            {
                ti.CreateObject = () =>
                {
                    try { return Activator.CreateInstance(type, true); }
                    catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
                };
            }
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? s_Pretty : s_Options);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                // Types derived from MonoBehaviour or ScriptableObject are created and filled
                // here, while Unity's FromJson throws for them.
                return JsonSerializer.Deserialize(json, type, s_Options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }
}
