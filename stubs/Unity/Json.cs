// Stand-in for the Unity engine: Unity's serialization rules (used by Instantiate) and JsonUtility on Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    // Serialized fields: instance, not readonly, public or [SerializeField], not [NonSerialized], of a type Unity
    // serializes (primitive, enum, string, Object reference, Unity struct, [Serializable] class or struct outside
    // System, or a one-level array / List<T> of those). Base class fields come first.
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            lock (fields)
            {
                if (fields.TryGetValue(type, out var r)) return r;
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
                var names = new HashSet<string>();
                return fields[type] = chain
                    .SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType) && names.Add(f.Name))
                    .ToArray();
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly == typeof(Object).Assembly) return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        static bool Element(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(t);

        // With the parameterless constructor when there is one (field initializers run), else uninitialized.
        internal static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    // Like Unity: fields only, enums as numbers, missing keys keep the defaults, null strings/arrays/lists/objects are
    // written empty, Object references as {"instanceID":n} (read back as null). Invalid JSON throws.
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            DateParseHandling = DateParseHandling.None,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(settings).Serialize(w, obj);
            return sw.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        /// <summary>
        /// Unity answers JSON that is not an object, and a target type derived from
        /// UnityEngine.Object, with an ArgumentException. Here Newtonsoft reads top-level arrays,
        /// builds Object subclasses through FieldResolver, and reports bad JSON with
        /// JsonReaderException rather than ArgumentException.
        /// </summary>
        public static object FromJson(string json, Type type) => JsonConvert.DeserializeObject(json, type, settings);

        sealed class FieldResolver : DefaultContractResolver
        {
            static readonly ObjectReference reference = new ObjectReference();

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                c.CreatorParameters.Clear();
                c.OverrideCreator = _ => Serialization.Create(objectType);
                return c;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization) =>
                Serialization.Fields(type).Select(f =>
                {
                    var p = CreateProperty(f, memberSerialization);
                    p.PropertyName = f.Name;
                    p.Readable = p.Writable = true;
                    p.Ignored = false;
                    p.ValueProvider = new Field(f);
                    if (typeof(Object).IsAssignableFrom(f.FieldType)) p.Converter = reference;
                    else if (f.FieldType.IsArray || f.FieldType.IsGenericType)
                    {
                        var et = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
                        if (typeof(Object).IsAssignableFrom(et)) p.ItemConverter = reference;
                    }
                    return p;
                }).ToList();
        }

        sealed class Field : IValueProvider
        {
            readonly FieldInfo f;
            public Field(FieldInfo f) { this.f = f; }
            public void SetValue(object target, object value)
            {
                if (value != null || !f.FieldType.IsValueType) f.SetValue(target, value);
            }
            public object GetValue(object target)
            {
                var v = f.GetValue(target);
                if (v != null) return v;
                var t = f.FieldType;
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                if (t.IsGenericType) return Activator.CreateInstance(t);
                return typeof(Object).IsAssignableFrom(t) || t == f.DeclaringType ? null : Serialization.Create(t);
            }
        }

        sealed class ObjectReference : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer s) =>
                new JObject { ["instanceID"] = (value as Object)?.GetInstanceID() ?? 0 }.WriteTo(writer);
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer s)
            {
                JToken.Load(reader);
                return null;
            }
        }
    }
}
