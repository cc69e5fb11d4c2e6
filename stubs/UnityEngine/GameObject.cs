// Stand-in for Unity: game objects, components, transforms and the behaviours' lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;

        public Transform transform { get; private set; }
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, false) { }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, false)
        {
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool asset)
        {
            this.name = name;
            isAsset = asset;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            World.objects.Add(this);
        }

        /// <summary>
        /// Stand-in call for the host: a prefab that lives outside the scene. Its scripts don't run
        /// and Find doesn't see it; Instantiate puts copies of it into the scene.
        /// </summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name, false, true);

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => !destroyed && !transform.root.gameObject.isAsset;
        public GameObject gameObject => this;

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (!inScene) return;
            if (!was && activeInHierarchy) World.Activate(this);
            else if (was && !activeInHierarchy) World.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) ToRectTransform();
                return transform;
            }
            if (typeof(UI.Graphic).IsAssignableFrom(type) && !(transform is RectTransform)) ToRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (inScene && activeInHierarchy) World.ActivateComponent(c);
            return c;
        }

        void ToRectTransform()
        {
            var rt = new RectTransform();
            rt.gameObject = this;
            Transform old = transform;
            rt.CopyLocalFrom(old);
            Transform parent = old.parent;
            int index = parent ? parent.children.IndexOf(old) : -1;
            foreach (Transform child in old.children.ToArray()) child.parentValue = rt;
            rt.children.AddRange(old.children);
            old.children.Clear();
            if (parent) parent.children[index] = rt;
            rt.parentValue = parent;
            components[components.IndexOf(old)] = rt;
            old.destroyed = true;
            transform = rt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Component : Object
    {
        GameObject owner;

        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (this is MonoBehaviour mb && gameObject.inScene && gameObject.activeInHierarchy)
                {
                    if (value) World.ActivateComponent(mb);
                    else World.DisableComponent(mb);
                }
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        internal void CopyLocalFrom(Transform src)
        {
            localPosition = src.localPosition;
            localScale = src.localScale;
            localRotation = src.localRotation;
            if (this is RectTransform rt && src is RectTransform rs)
            {
                rt.sizeDelta = rs.sizeDelta;
                rt.pivot = rs.pivot;
            }
        }

        public Transform parent
        {
            get => parentValue;
            set => SetParent(value, true);
        }

        public Transform root => parentValue == null ? this : parentValue.root;
        public int childCount => children.Count;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentValue) return;
            Vector3 pos = position;
            float angle = rotation.zAngle;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.inScene && gameObject.activeInHierarchy;
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = Quaternion.Euler(0, 0, angle);
                Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = gameObject.inScene && gameObject.activeInHierarchy;
            if (!wasActive && isActive) World.Activate(gameObject);
            else if (wasActive && !isActive) World.Deactivate(gameObject);
        }

        static float Div(float a, float b) => b == 0f ? a : a / b;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentValue != null ? parentValue.TransformPoint(local) : local;
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 inParent = parentValue != null ? parentValue.InverseTransformPoint(world) : world;
            Vector3 v = Quaternion.Euler(0, 0, -localRotation.zAngle) * (inParent - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        public Vector3 position
        {
            get => parentValue != null ? parentValue.TransformPoint(localPosition) : localPosition;
            set => localPosition = parentValue != null ? parentValue.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => parentValue != null ? parentValue.rotation * localRotation : localRotation;
            set => localRotation = parentValue != null ? Quaternion.Euler(0, 0, value.zAngle - parentValue.rotation.zAngle) : value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => parentValue != null ? Vector3.Scale(parentValue.lossyScale, localScale) : localScale;

        /// <summary>Enumerates a copy of the children, so destroying one on the way is safe.</summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    /// <summary>A UI transform; anchors are not modelled, so anchoredPosition is the local x and y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
