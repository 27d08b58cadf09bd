// Stand-in for Unity's Object.Instantiate: copies a GameObject tree with all its components.
// Fields are copied as Unity serializes them: public or [SerializeField], not [NonSerialized] or
// readonly, of a type Unity can serialize (values, strings, engine objects, [Serializable] classes,
// arrays and Lists of them); so delegates, dictionaries and UnityEvents are not copied and the copy
// keeps the fresh ones its constructor made (runtime listeners are not copied). Arrays and Lists are
// copied afresh. A reference to an object or component inside the copied tree is re-pointed into
// the copy; references outside stay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copies = new List<GameObject>();
            var root = CopyTree(source, null, map, copies);
            if (position.HasValue)
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation ?? Quaternion.identity;
            }
            else
            {
                root.transform.position = source.transform.position;
                root.transform.rotation = source.transform.rotation;
                root.transform.localScale = source.transform.lossyScale;
            }
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            foreach (var go in copies) go.Building = false;
            foreach (var go in copies)
                foreach (var c in go.Components)
                    if (c is MonoBehaviour mb) PlayerLoop.BehaviourAdded(mb, false);
            if (root.activeInHierarchy) PlayerLoop.HierarchyActiveChanged(root, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject from, Transform parent, Dictionary<Object, Object> map, List<GameObject> copies)
        {
            var go = new GameObject(from.name) { Building = true, layer = from.layer };
            go.SetActiveRaw(from.activeSelf);
            go.transform.SetParentRaw(parent);
            go.transform.CopyLocal(from.transform);
            map[from] = go;
            map[from.transform] = go.transform;
            copies.Add(go);
            foreach (var c in from.Components)
            {
                if (c is Transform) continue;
                var copy = go.AddComponentRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledRaw(b.enabled);
                map[c] = copy;
            }
            for (int i = 0; i < from.transform.childCount; i++)
                CopyTree(from.transform.GetChild(i).gameObject, go.transform, map, copies);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        /// <summary>The fields Unity would serialize, down the class chain, engine bookkeeping left out.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_fields.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && !f.IsInitOnly && Serializable(f.FieldType))
                        list.Add(f);
            return s_fields[type] = list.ToArray();
        }

        /// <summary>Values, strings, engine objects, [Serializable] classes, and arrays or Lists of these; not delegates or UnityEvents.</summary>
        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return false;
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList l when l.GetType().IsGenericType && l.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var item in l) list.Add(CopyValue(item, map));
                    return list;
                default:
                    return value;
            }
        }
    }
}
