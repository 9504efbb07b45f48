// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get => _name; set => _name = value; }

        // The engine's null rule: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().FullName})";

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, null, Quaternion.identity);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent, null, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Engine.Instantiate(original, parent, position, rotation);
        /// <summary>Destroyed at the end of the frame (a GameObject with its children and components).</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object marks its whole root as kept; Unity keeps only root objects, and for
            // a child it gives a warning and keeps nothing.
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool selfActive = true, pending, asset, keepOnLoad;
        internal Transform tr;

        public GameObject(string name)
        {
            this.name = name;
            Engine.Register(this);
            AddComponent(typeof(Transform));
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (tr.parent is null || tr.parent.gameObject.activeInHierarchy);
        [Obsolete("use activeSelf")] public bool active => selfActive;
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) is null) AddComponent(req.m_Type0);
            var c = (Component)Engine.Create(type, this);
            if (c is Transform t)
            {
                if (tr is not null) { tr.ReplaceWith(t); components[0] = t; }
                else components.Add(t);
                tr = t;
            }
            else components.Add(c);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default; }
        internal Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        internal T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            void Walk(GameObject g)
            {
                if (!includeInactive && g != this && !g.activeInHierarchy) return; // the object itself is always searched
                found.AddRange(g.GetComponents<T>());
                foreach (var child in g.tr.children) Walk(child.gameObject);
            }
            Walk(this);
            return found.ToArray();
        }
        /// <summary>This object's component or the nearest parent's (inactive parents included).</summary>
        public T GetComponentInParent<T>()
        {
            // Climbs through inactive parents as well; Unity's GetComponentInParent skips inactive
            // objects unless includeInactive is true.
            for (var t = tr; t is not null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        /// <summary>The first active object with that name (a path "a/b" looks under a root named a).</summary>
        public static GameObject Find(string name)
        {
            // Only the last segment is compared and, for a path, the direct parent's name, which
            // need not belong to a root; Unity matches every segment of the path.
            var parts = name.Split('/');
            foreach (var go in Engine.Objects)
                if (!go.destroyed && !go.pending && !go.IsAsset && go.activeInHierarchy && go.name == parts[^1]
                    && (parts.Length == 1 || go.tr.parent?.gameObject.name == parts[^2])) return go;
            return null;
        }

        internal bool IsAsset { get { for (var t = tr; t is not null; t = t.parent) if (t.gameObject.asset) return true; return false; } }
        internal bool Live => !destroyed && !pending && !IsAsset;
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, onEnabled;
        internal List<Coroutine> coroutines;

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go?.name; set { if (go is not null) go.name = value; } }
        public T GetComponent<T>() => go.GetComponent<T>();
        internal T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool disabled;
        public bool enabled
        {
            get => !disabled;
            set { if (disabled == value) { disabled = !value; if (go is not null) Engine.Refresh(go); } }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine is not null) routine.Stop(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Engine.Create(typeof(T), null);
            so.name = "";
            return so;
        }
    }
}
