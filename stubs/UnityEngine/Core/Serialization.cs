// Stand-in for the Unity engine: serialized fields, Instantiate's deep copy, and reading them from JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine.StandIn
{
    internal static class Fields
    {
        private static readonly Dictionary<Type, FieldInfo[]> Cache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static bool IsEngine(Type t) => t.Assembly == EngineAssembly;

        private static bool IsCore(Type t) =>
            t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
            || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject)
            || typeof(Transform).IsAssignableFrom(t) || t == typeof(GameObject);

        // Unity's rules: public or [SerializeField] instance fields, not readonly or [NonSerialized], of a
        // serializable type; engine types keep all their instance fields.
        internal static FieldInfo[] Of(Type type)
        {
            if (Cache.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Serializable(f.FieldType))
                    {
                        continue;
                    }
                    if (IsEngine(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            Cache[type] = fields;
            return fields;
        }

        internal static bool Serializable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer)
            {
                return false;
            }
            // Every struct passes this check, and so does an array or List whose element is itself
            // an array or List, while Unity needs [Serializable] on a custom struct and does not
            // serialize nested arrays or lists.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            return !t.IsAbstract && !t.IsInterface
                && (IsEngine(t) || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? string.Empty).StartsWith("System"));
        }

        internal static object New(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>();
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                var pairs = new List<Component>();
                GameObject clone = CloneTree(source, map, pairs);
                foreach (Component c in pairs)
                {
                    Component copy = (Component)map[c];
                    CopyFields(c, copy, map, 0);
                    if (c is Behaviour b)
                    {
                        ((Behaviour)copy).isEnabled = b.isEnabled;
                    }
                }
                clone.name = source.name + "(Clone)";
                clone.transformRef.Attach(parent);
                if (placed)
                {
                    clone.transformRef.position = position;
                    clone.transformRef.rotation = rotation;
                }
                AddToScene(clone);
                if (clone.activeInHierarchy)
                {
                    Engine.HierarchyActiveChanged(clone, true);
                }
                return map[original];
            }
            Object copyObj = (Object)Fields.New(original.GetType());
            map[original] = copyObj;
            CopyFields(original, copyObj, map, 0);
            copyObj.name = original.name + "(Clone)";
            if (copyObj is ScriptableObject so)
            {
                Engine.AwakeAsset(so);
            }
            return copyObj;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> pairs)
        {
            var go = new GameObject(source.name, true) { tag = source.tag, layer = source.layer, selfActive = source.selfActive };
            map[source] = go;
            foreach (Component c in source.components)
            {
                if (c.destroyed)
                {
                    continue;
                }
                Component copy = go.AddRaw(c.GetType(), false);
                if (c is Transform t)
                {
                    ((Transform)copy).CopyLocal(t);
                }
                else
                {
                    pairs.Add(c);
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transformRef.children)
            {
                if (!child.owner.destroyed)
                {
                    CloneTree(child.owner, map, pairs).transformRef.Attach(go.transformRef);
                }
            }
            return go;
        }

        private static void AddToScene(GameObject go)
        {
            go.isAsset = false;
            Engine.AddToScene(go);
            foreach (Component c in go.components)
            {
                Engine.Register(c);
            }
            foreach (Transform child in go.transformRef.children)
            {
                AddToScene(child.owner);
            }
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields.Of(source.GetType()))
            {
                f.SetValue(target, Copy(f.GetValue(source), map, depth));
            }
        }

        private static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a plain serializable class stays null in the copy here, while
            // Unity's serializer, which Instantiate goes through, fills such a field with a new
            // instance.
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType && Fields.IsEngine(t))
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(Copy(item, map, depth));
                }
                return copy;
            }
            if (depth > 10)
            {
                return null;
            }
            object result = t.IsValueType ? value : Fields.New(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }
    }

    // Reads serialized fields from JSON; references are {"$asset": "path"} (to another asset under the same
    // root) or, inside a prefab, {"$ref": "child/path", "$component": "TypeName"} (relative to the prefab root).
    internal sealed class JsonReader
    {
        private readonly string root;
        private readonly GameObject prefabRoot;

        internal JsonReader(string root, GameObject prefabRoot)
        {
            this.root = root;
            this.prefabRoot = prefabRoot;
        }

        internal void Fill(object target, JObject json)
        {
            Type type = target.GetType();
            FieldInfo[] fields = Fields.Of(type);
            foreach (JProperty p in json.Properties())
            {
                if (p.Name.StartsWith("$"))
                {
                    continue;
                }
                FieldInfo field = Array.Find(fields, f => f.Name == p.Name);
                if (field != null)
                {
                    field.SetValue(target, Read(p.Value, field.FieldType, 0));
                    continue;
                }
                PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (prop != null && prop.CanWrite && (Fields.IsEngine(prop.DeclaringType) || p.Name == "enabled"))
                {
                    prop.SetValue(target, Read(p.Value, prop.PropertyType, 0));
                }
            }
        }

        internal object Read(JToken token, Type type, int depth)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return ReadReference(token, type);
            }
            if (type.IsEnum)
            {
                return token.Type == JTokenType.String
                    ? Enum.Parse(type, (string)token, true)
                    : Enum.ToObject(type, (long)token);
            }
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
            {
                return token.ToObject(type);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                var items = (JArray)token;
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Read(items[i], element, depth), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (JToken item in (JArray)token)
                {
                    list.Add(Read(item, element, depth));
                }
                return list;
            }
            if (depth > 10)
            {
                return null;
            }
            if (token is JArray values)
            {
                return ReadArrayForm(values, type, depth);
            }
            object result = Fields.New(type);
            Fill(result, (JObject)token);
            return result;
        }

        // A class given as an array is built with its constructor taking one array (an AnimationCurve's keys).
        private object ReadArrayForm(JArray values, Type type, int depth)
        {
            foreach (ConstructorInfo ctor in type.GetConstructors())
            {
                ParameterInfo[] ps = ctor.GetParameters();
                if (ps.Length == 1 && ps[0].ParameterType.IsArray)
                {
                    return ctor.Invoke(new[] { Read(values, ps[0].ParameterType, depth + 1) });
                }
                // A vector, quaternion or colour given as its numbers ([x, y, z]).
                if (ps.Length == values.Count && Array.TrueForAll(ps, q => q.ParameterType == typeof(float)))
                {
                    return ctor.Invoke(Array.ConvertAll(values.ToObject<float[]>(), v => (object)v));
                }
            }
            return null;
        }

        private Object ReadReference(JToken token, Type type)
        {
            if (token.Type == JTokenType.String)
            {
                return Assets.Load(root, (string)token, type, false);
            }
            if (!(token is JObject json))
            {
                return null;
            }
            if (json["$asset"] != null)
            {
                return Assets.Load(root, (string)json["$asset"], type, false);
            }
            if (json["$ref"] == null || prefabRoot == null)
            {
                return null;
            }
            Transform t = prefabRoot.transformRef.Find((string)json["$ref"]);
            if (t == null)
            {
                return null;
            }
            if (type == typeof(GameObject) || type == typeof(Object) && json["$component"] == null)
            {
                return t.owner;
            }
            Type wanted = json["$component"] != null ? Types.Find((string)json["$component"]) ?? type : type;
            return t.owner.GetComponent(wanted);
        }
    }

    internal static class Types
    {
        private static readonly Dictionary<string, Type> Cache = new Dictionary<string, Type>();

        // By full name across loaded assemblies, else by short name.
        internal static Type Find(string name)
        {
            if (Cache.TryGetValue(name, out Type found))
            {
                return found;
            }
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly a in assemblies)
            {
                found = a.GetType(name);
                if (found != null)
                {
                    break;
                }
            }
            if (found == null)
            {
                foreach (Assembly a in assemblies)
                {
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = Array.FindAll(e.Types, x => x != null);
                    }
                    found = Array.Find(types, x => x.Name == name);
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            Cache[name] = found;
            return found;
        }
    }
}
