// Stand-in for the copying behind Unity's Object.Instantiate (not Unity's code): clones a GameObject tree
// (or a ScriptableObject), copies every field of every component (private and inherited ones, arrays,
// lists, [Serializable] classes and structs), points references into the original tree at the clones,
// then makes the clones live (Awake/OnEnable; Start on the next frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly object Keep = new object();
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> PlainCache = new Dictionary<Type, bool>();

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                {
                    Messages.Call(copy, "Awake");
                    Messages.Call(copy, "OnEnable");
                }
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                }
                else if (pair.Key is RectTransform)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            clone.name = source.name + "(Clone)";

            Transform t = clone._transform;
            Transform s = source._transform;
            if (parent != null && !worldStays && position == null)
            {
                t.SetParentRaw(parent);
            }
            else
            {
                if (parent != null)
                {
                    t.SetParentRaw(parent);
                }
                t.position = position ?? s.position;
                t.rotation = rotation ?? s.rotation;
            }
            MakeLive(clone);
            if (clone.activeInHierarchy)
            {
                World.PropagateActive(clone, true);
            }
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name, true);
            map[source] = go;
            go._activeSelf = source._activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            foreach (Component c in source.components)
            {
                if (c.destroyed)
                {
                    continue;
                }
                Component copy = go.AddComponent(c.GetType());
                if (c is Behaviour b)
                {
                    ((Behaviour)copy)._enabled = b._enabled;
                }
                map[c] = copy;
            }
            Transform t = go._transform;
            t._localPosition = source._transform._localPosition;
            t._localRotation = source._transform._localRotation;
            t._localScale = source._transform._localScale;
            foreach (Transform child in source._transform._children)
            {
                GameObject childCopy = CloneTree(child._gameObject, map);
                childCopy._transform.SetParentRaw(t);
            }
            return go;
        }

        private static void MakeLive(GameObject go)
        {
            go.isAsset = false;
            World.Register(go);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb)
                {
                    World.Behaviours.Add(mb);
                }
            }
            foreach (Transform child in go._transform._children)
            {
                MakeLive(child._gameObject);
            }
        }

        // Every instance field declared below the engine's own base classes (Object, Component, Behaviour,
        // MonoBehaviour, ScriptableObject, Transform), except [NonSerialized] ones and delegates.
        internal static FieldInfo[] Fields(Type type)
        {
            if (FieldCache.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            cached = list.ToArray();
            FieldCache[type] = cached;
            return cached;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject);
        }

        /// <summary>
        /// Copies every field that Fields returns, private ones without [SerializeField] included,
        /// whereas Unity's Instantiate copies only serialized fields and leaves the rest at their
        /// initial values.
        /// </summary>
        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                object value = CopyValue(f.GetValue(source), map);
                if (!ReferenceEquals(value, Keep))
                {
                    f.SetValue(target, value);
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value is Delegate)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            Type type = value.GetType();
            if (type.IsValueType)
            {
                if (IsPlain(type))
                {
                    return value;
                }
                object box = value;
                CopyFields(value, box, map);
                return box;
            }
            // Two fields that point at the same [Serializable] object, list or array get one
            // shared copy here; Unity's serializer stores such values inline, so its clone gives
            // each field its own copy.
            if (map.TryGetValue(value, out object done))
            {
                return done;
            }
            Type elementType = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (elementType != null && typeof(Delegate).IsAssignableFrom(elementType))
            {
                // Listeners added at run time are not serialized: the clone keeps its own (empty) list.
                return Keep;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    object element = CopyValue(array.GetValue(i), map);
                    copy.SetValue(ReferenceEquals(element, Keep) ? null : element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (object item in (IList)value)
                {
                    object element = CopyValue(item, map);
                    list.Add(ReferenceEquals(element, Keep) ? null : element);
                }
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(value is IDictionary))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            // Not something Unity serializes (dictionaries, plain classes): the clone keeps its own initial value.
            return Keep;
        }

        // Unity's serializer leaves no serialized field of a script null: strings, arrays, lists and
        // [Serializable] classes (UnityEvents among them) get an empty value when a script is added.
        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type ft = f.FieldType;
                if (f.GetValue(target) != null || ft.IsValueType || typeof(Object).IsAssignableFrom(ft)
                    || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                {
                    continue;
                }
                if (ft == typeof(string))
                {
                    f.SetValue(target, "");
                }
                else if (ft.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                }
                else if ((ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    || (ft.IsDefined(typeof(SerializableAttribute), false) && !ft.IsAbstract && depth < 7
                        && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null))
                {
                    object value = Activator.CreateInstance(ft, true);
                    f.SetValue(target, value);
                    FillSerializedDefaults(value, depth + 1);
                }
            }
        }

        // A struct whose fields hold no references can be copied as it is.
        private static bool IsPlain(Type type)
        {
            if (type.IsPrimitive || type.IsEnum)
            {
                return true;
            }
            if (PlainCache.TryGetValue(type, out bool plain))
            {
                return plain;
            }
            PlainCache[type] = true;
            plain = true;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type ft = f.FieldType;
                if (!(ft.IsValueType && IsPlain(ft)))
                {
                    plain = false;
                    break;
                }
            }
            PlainCache[type] = plain;
            return plain;
        }
    }
}
