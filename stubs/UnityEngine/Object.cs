// Stand-in for UnityEngine's Object: names, Instantiate, Destroy and the "destroyed equals null" rule (engine replacement; see README).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName = string.Empty;

        public virtual string name { get { return objName; } set { objName = value ?? string.Empty; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal Object CloneAsset()
        {
            // An Object that is neither a GameObject nor a Component is copied shallowly, so
            // arrays, lists and other reference fields stay shared with the original; Unity's
            // Instantiate gives the copy its own serialized data.
            Object copy = (Object)MemberwiseClone();
            copy.name = name + "(Clone)";
            return copy;
        }

        public static Object Instantiate(Object original) { return Prefabs.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Prefabs.Clone(original, position, rotation); }

        public static void Destroy(Object obj) { if (obj) EngineHost.QueueDestroy(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.keep = true;
        }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineHost.LiveObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }
}

namespace UnityEngine
{
    using System.Collections;
    using System.Reflection;

    static class Prefabs
    {
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CloneAsset();
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            EngineHost.suspend++;
            try
            {
                root = CopyTree(src, null, map);
                foreach (KeyValuePair<object, object> pair in map.ToList())
                    if (pair.Key is Component c) CopyFields(c, pair.Value, c.GetType(), map);
                root.name = src.name + "(Clone)";
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally { EngineHost.suspend--; }
            EngineHost.SyncTree(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelf };
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.SetParentRaw(parent);
            foreach (Component c in src.components)
                if (!(c is Transform)) map[c] = dst.Attach(c.GetType());
            foreach (Transform child in src.transform.children) CopyTree(child.gameObject, dst.transform, map);
            return dst;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (TryCopy(f.GetValue(src), map, out object v)) f.SetValue(dst, v);
                }
        }

        static bool TryCopy(object v, Dictionary<object, object> map, out object copy)
        {
            copy = v;
            // A null field is copied as null; Unity's serializer has no null for custom
            // serializable classes, so its clone holds a new default instance in such a field.
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o) { if (map.TryGetValue(o, out object m)) copy = m; return true; }
            Type type = v.GetType();
            if (v is Array arr)
            {
                Array a = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    if (!TryCopy(arr.GetValue(i), map, out object e)) return false;
                    a.SetValue(e, i);
                }
                copy = a;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v)
                {
                    if (!TryCopy(item, map, out object e)) return false;
                    list.Add(e);
                }
                copy = list;
                return true;
            }
            if (!type.IsSerializable || type.Assembly == typeof(object).Assembly || v is Delegate || type.GetConstructor(Type.EmptyTypes) == null) return false;
            copy = Activator.CreateInstance(type);
            CopyFields(v, copy, type, map);
            return true;
        }
    }
}
