// Stand-in for Unity: objects with Unity's null rules, Instantiate, Destroy and the scene's object list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// This stub writes the type's short name. Unity writes the full name with its namespace,
        /// as in UnityEngine.GameObject.
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        #region Instantiate
        public static T Instantiate<T>(T original) where T : Object
        {
            Transform src = SourceGameObject(original).transform;
            return Clone(original, null, true, src.position, src.rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, Vector3.zero, Quaternion.identity);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            if (!instantiateInWorldSpace) return Instantiate(original, parent);
            Transform src = SourceGameObject(original).transform;
            return Clone(original, parent, true, src.position, src.rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, true, position, rotation);

        static GameObject SourceGameObject(Object original)
        {
            if (original is GameObject g) return g;
            if (original is Component c) return c.gameObject;
            // In this stub, any Object that is neither a game object nor a component raises this
            // exception. Unity's Instantiate also copies other Objects, such as ScriptableObjects.
            throw new ArgumentException("Only game objects and components can be instantiated here: " + original);
        }

        /// <summary>
        /// Clones the whole hierarchy as Unity does: public and [SerializeField] fields are copied
        /// (lists, arrays and [Serializable] classes too), other fields keep their initial values,
        /// and references into the original hierarchy point at their clones.
        /// </summary>
        static T Clone<T>(T original, Transform parent, bool worldSpace, Vector3 position, Quaternion rotation) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The object to instantiate is null.");
            GameObject srcRoot = SourceGameObject(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject clone = CloneHierarchy(srcRoot, map, pairs);
            foreach (var (src, dst) in pairs) Serialization.CopyFields(src, dst, map);
            clone.name = srcRoot.name + "(Clone)";
            if (worldSpace)
            {
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            }
            World.ClearAsset(clone);
            clone.transform.SetParent(parent, worldSpace);
            World.Activate(clone);
            return (T)map[original];
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, true);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfValue = src.activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocalFrom(src.transform);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject childClone = CloneHierarchy(child.gameObject, map, pairs);
                childClone.transform.SetParent(go.transform, false);
            }
            return go;
        }
        #endregion

        #region Destroy
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>Destroys at the end of the frame once t seconds of scaled time have passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            World.pendingDestroy.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj) => World.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            // This stub accepts a child and marks its root instead. Unity only accepts root
            // objects or their components, and warns otherwise.
            if (go) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }
        #endregion

        #region Find
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in World.FindAll(type)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in World.FindAll(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
        #endregion
    }

    /// <summary>Unity's serializer as far as Instantiate needs it.</summary>
    static class Serialization
    {
        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        public static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    if (CopyValue(f.GetValue(src), f.FieldType, map, out object value)) f.SetValue(dst, value);
                }
            }
        }

        static bool CopyValue(object v, Type type, Dictionary<object, object> map, out object result)
        {
            result = v;
            // A null field of a [Serializable] class stays null in the clone in this stub. Unity's
            // serializer fills such a field with a new instance.
            if (v == null) return true;
            if (v is Object o)
            {
                if (map.TryGetValue(o, out object mapped)) result = mapped;
                return true;
            }
            Type vt = v.GetType();
            if (vt.IsValueType || v is string) return true;
            if (v is Array arr)
            {
                Type et = vt.GetElementType();
                Array copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    if (CopyValue(arr.GetValue(i), et, map, out object e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = vt.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)v)
                    copy.Add(CopyValue(item, et, map, out object e) ? e : null);
                result = copy;
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(vt))
            {
                object copy = Activator.CreateInstance(vt, true);
                CopyFields(v, copy, map);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
