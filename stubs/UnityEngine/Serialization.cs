// Stand-in for the Unity engine (UnityEngine): what Unity's serializer does for the scripts -
// which fields are serialized, the defaults it gives to null fields, and Instantiate's deep clone
// of a hierarchy with references inside it pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        /// <summary>Unity stops serializing nested [Serializable] classes at this depth.</summary>
        private const int MaxDepth = 7;
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public or [SerializeField] instance fields of a serializable type, inherited ones included.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    if (IsSerializable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            }
            if (IsList(t))
            {
                return IsElement(t.GetGenericArguments()[0]);
            }
            return IsLeaf(t) || IsSerializableClass(t) || IsSerializableStruct(t);
        }

        private static bool IsElement(Type t) => !t.IsArray && !IsList(t) && IsSerializable(t);

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>Values copied as they are: primitives, enums, strings, the engine's own structs, and object references.</summary>
        private static bool IsLeaf(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
        }

        private static bool IsUserType(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
        }

        private static bool IsSerializableClass(Type t) => t.IsClass && !t.IsAbstract && IsUserType(t);

        private static bool IsSerializableStruct(Type t)
            => t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Assembly != typeof(Object).Assembly && IsUserType(t);

        private static object NewInstance(Type t)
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

        // ------------------------------------------------------------ defaults

        /// <summary>Gives null serialized fields what Unity's serializer would: "", empty lists and arrays, new [Serializable] objects.</summary>
        internal static void FillDefaults(object target) => FillDefaults(target, 0);

        private static void FillDefaults(object target, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                object value = f.GetValue(target);
                object filled = Filled(value, f.FieldType, depth);
                if (!ReferenceEquals(filled, value) || IsSerializableStruct(f.FieldType))
                {
                    f.SetValue(target, filled);
                }
            }
        }

        private static object Filled(object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                return value ?? "";
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array array = (Array)value ?? Array.CreateInstance(element, 0);
                for (int i = 0; NeedsFill(element) && i < array.Length; i++)
                {
                    array.SetValue(Filled(array.GetValue(i), element, depth), i);
                }
                return array;
            }
            if (IsList(type))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)value ?? (IList)Activator.CreateInstance(type);
                for (int i = 0; NeedsFill(element) && i < list.Count; i++)
                {
                    list[i] = Filled(list[i], element, depth);
                }
                return list;
            }
            if (IsSerializableClass(type) || IsSerializableStruct(type))
            {
                // Unity's own nesting limit for [Serializable] classes is 10 levels, so this stub
                // stops filling defaults, and CopyValue stops copying, at a shallower depth than
                // Unity.
                if (depth >= MaxDepth)
                {
                    return value;
                }
                object instance = value ?? NewInstance(type);
                FillDefaults(instance, depth + 1);
                return instance;
            }
            return value;
        }

        private static bool NeedsFill(Type element)
            => element == typeof(string) || IsSerializableClass(element) || IsSerializableStruct(element);

        // ------------------------------------------------------------ copy

        /// <summary>Copies the serialized fields of source into target; references found in map point at the copies.</summary>
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object reference = value as Object;
            if (!ReferenceEquals(reference, null))
            {
                Object copy;
                return map.TryGetValue(reference, out copy) ? copy : reference;
            }
            Type t = value.GetType();
            if (IsLeaf(t))
            {
                return value;
            }
            if (t.IsArray)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(CopyValue(source.GetValue(i), map, depth), i);
                }
                return array;
            }
            if (IsList(t))
            {
                IList source = (IList)value;
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in source)
                {
                    list.Add(CopyValue(item, map, depth));
                }
                return list;
            }
            if (IsSerializableClass(t) || IsSerializableStruct(t))
            {
                if (depth >= MaxDepth)
                {
                    return null;
                }
                object copy = NewInstance(t);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return null;
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject;
            Component sourceComponent = original as Component;
            if (!ReferenceEquals(sourceComponent, null))
            {
                sourceObject = sourceComponent.gameObject;
            }
            if (ReferenceEquals(sourceObject, null))
            {
                Object copy = original.ShallowClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map;
            List<Component> created;
            GameObject clone = CloneHierarchy(sourceObject, out map, out created);
            Transform root = clone.transform;
            root.localPosition = placed ? position : sourceObject.transform.position;
            root.localRotation = placed ? rotation : sourceObject.transform.rotation;
            clone.name = sourceObject.name + "(Clone)";

            foreach (Component c in created)
            {
                Engine.RegisterComponent(c);
            }
            Engine.WakeNew(created);
            return ReferenceEquals(sourceComponent, null) ? clone : map[sourceComponent];
        }

        private static GameObject CloneHierarchy(GameObject source, out Dictionary<Object, Object> map, out List<Component> created)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> sources = new List<GameObject>();
            List<GameObject> copies = new List<GameObject>();
            GameObject root = CloneNode(source.transform, null, map, sources, copies);

            created = new List<Component>();
            List<Component> originals = new List<Component>();
            for (int i = 0; i < sources.Count; i++)
            {
                foreach (Component c in sources[i].components)
                {
                    if (c is Transform)
                    {
                        continue;
                    }
                    Component copy = Engine.CreateComponent(copies[i], c.GetType());
                    map[c] = copy;
                    originals.Add(c);
                    created.Add(copy);
                }
            }
            for (int i = 0; i < sources.Count; i++)
            {
                Serializer.CopyFields(sources[i].transform, copies[i].transform, map, 0);
            }
            for (int i = 0; i < originals.Count; i++)
            {
                Serializer.CopyFields(originals[i], created[i], map, 0);
                Serializer.FillDefaults(created[i]);
            }
            return root;
        }

        private static GameObject CloneNode(Transform source, Transform parent, Dictionary<Object, Object> map, List<GameObject> sources, List<GameObject> copies)
        {
            GameObject from = source.gameObject;
            GameObject to = new GameObject(from.name);
            to.activeSelfFlag = from.activeSelfFlag;
            to.tagName = from.tagName;
            to.layerIndex = from.layerIndex;
            if (!ReferenceEquals(parent, null))
            {
                to.transform.parentTransform = parent;
                parent.children.Add(to.transform);
            }
            map[from] = to;
            map[source] = to.transform;
            sources.Add(from);
            copies.Add(to);
            foreach (Transform child in source.children)
            {
                CloneNode(child, to.transform, map, sources, copies);
            }
            return to;
        }
    }
}
