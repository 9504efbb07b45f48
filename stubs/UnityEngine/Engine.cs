// Stand-in for the engine's core: object registry, lifecycle messages, player loop, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using StandIn;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static List<GameObject> Objects = new();
        internal static List<Coroutine> Coroutines = new();
        internal static List<Object> ToDestroy = new();
        internal static bool Loading, Copying;
        internal static int FrameCount;
        internal static List<(string, AsyncOperation)> SceneLoads = new();
        static Dictionary<(Type, string), MethodInfo> methods = new();
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void Register(GameObject go) { go.pending = Loading || Copying; Objects.Add(go); }

        /// <summary>Made as the engine does: no constructor with arguments; the parameterless one (field initialisers) if any.</summary>
        internal static object Create(Type type, GameObject owner)
        {
            var o = RuntimeHelpers.GetUninitializedObject(type);
            if (o is Component c) c.go = owner;
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(o, null);
            return o;
        }

        internal static void Clear()
        {
            foreach (var go in Objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            Objects = new(); Coroutines = new(); ToDestroy = new();
            Loading = Copying = false; FrameCount = 0; SceneLoads = new();
        }

        internal static void MarkPrefab(GameObject prefab)
        {
            prefab.asset = true; prefab.pending = false;
            foreach (var go in Objects) if (go.IsAsset) { go.pending = false; StopAll(go); }
        }

        internal static void EndLoading()
        {
            Loading = false;
            var loaded = Objects.Where(g => g.pending).ToList();
            foreach (var go in loaded) go.pending = false;
            foreach (var go in loaded) Refresh(go);
        }

        // ---- messages ----
        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m is null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(Members).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        internal static void Send(Component c, string name, object arg = null)
        {
            if (c is not MonoBehaviour) return;
            var m = Find(c.GetType(), name);
            if (m is null) return;
            // The return value is dropped, so an IEnumerator Start is called but never run as a
            // coroutine, whereas Unity runs it as one.
            try { m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static void SendToObject(GameObject go, string name, object arg = null)
        {
            foreach (var c in go.components.ToArray()) if (!c.destroyed && c.awoken) Send(c, name, arg);
        }

        /// <summary>Brings the components of one object in line with its state: Awake once active, OnEnable/OnDisable.</summary>
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed || go.pending || go.IsAsset) return;
            bool active = go.activeInHierarchy;
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                if (active)
                {
                    if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
                    if (c is Behaviour b && !b.disabled && !b.onEnabled && go.activeInHierarchy && !c.destroyed)
                    { b.onEnabled = true; Send(c, "OnEnable"); }
                }
                if (c is Behaviour d && d.onEnabled && (!go.activeInHierarchy || d.disabled))
                {
                    d.onEnabled = false;
                    Send(c, "OnDisable");
                }
            }
            if (!go.activeInHierarchy) StopAll(go);
        }

        internal static void RefreshTree(GameObject go)
        {
            Refresh(go);
            foreach (var child in go.tr.children.ToArray()) RefreshTree(child.gameObject);
        }

        static void StopAll(GameObject go)
        {
            foreach (var c in go.components) foreach (var co in c.coroutines?.ToArray() ?? Array.Empty<Coroutine>()) co.Stop();
        }

        // ---- player loop ----
        internal static void RunFrame(float seconds)
        {
            FrameCount++;
            foreach (var k in Host.PressedKeys) Host.KeysThisFrame.Add(k);
            Host.PressedKeys.Clear();
            Time.Advance(seconds);
            // Start is sent to a behaviour only once it is enabled and its object is active and
            // live, and it runs before FixedUpdate and Update in the same frame.
            ForEachLive(b => { if (!b.started) { b.started = true; Send(b, "Start"); } });
            Time.RunFixedSteps(() => { ForEachLive(b => Send(b, "FixedUpdate")); Physics2D.Step(Time.fixedDeltaTime); });
            ForEachLive(b => { if (b.started) Send(b, "Update"); });
            // Coroutines resume after every Update and before LateUpdate, so a wait that ends in
            // this frame continues between the two.
            foreach (var co in Coroutines.ToArray()) co.Tick();
            ForEachLive(b => { if (b.started) Send(b, "LateUpdate"); });
            SpriteRenderer.UpdateVisibility();
            Host.EndFrameInput();
            while (ToDestroy.Count > 0)
            {
                var batch = ToDestroy.ToArray(); ToDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            var loads = SceneLoads.ToArray(); SceneLoads.Clear();
            foreach (var (name, op) in loads) { LoadScene(name); op.isDone = true; }
        }

        static void ForEachLive(Action<MonoBehaviour> act)
        {
            foreach (var go in Objects.ToArray())
                if (go.Live && go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is MonoBehaviour b && b.onEnabled && !b.destroyed && go.activeInHierarchy) act(b);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.go is null || !owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            (owner.coroutines ??= new()).Add(co);
            Coroutines.Add(co);
            co.Advance();
            return co;
        }

        // ---- scenes ----
        internal static void LoadScene(string name)
        {
            if (!Host.Scenes.TryGetValue(name, out var build)) { Debug.LogError($"Scene '{name}' couldn't be loaded: it is not registered."); return; }
            foreach (var go in Objects.ToArray())
                if (go.tr.parent is null && !go.keepOnLoad && !go.IsAsset) DestroyNow(go);
            Loading = true;
            try { build(); } finally { EndLoading(); }
            Host.LastLoadedScene = name;
        }

        // ---- destroy ----
        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (!ToDestroy.Contains(obj)) ToDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            // A Transform passed here takes its whole GameObject with it, while Unity refuses to
            // destroy a Transform component and logs an error instead.
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.tr.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) if (c is not Transform) DestroyNow(c);
                go.tr._parent?.children.Remove(go.tr);
                go.destroyed = go.tr.destroyed = true;
                Objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.onEnabled) { b.onEnabled = false; Send(c, "OnDisable"); }
                foreach (var co in c.coroutines?.ToArray() ?? Array.Empty<Coroutine>()) co.Stop();
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---- Instantiate: deep copy of the hierarchy, references inside it pointed at the copies ----
        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null) { var so = original.ShallowCopy(); so.name = original.name + "(Clone)"; return (T)so; }
            var map = new Dictionary<Object, Object>();
            bool wasCopying = Copying; Copying = true;
            GameObject copy;
            try { copy = CopyTree(source, map); }
            finally { Copying = wasCopying; }
            copy.name = source.name + "(Clone)";
            foreach (var pair in map) if (pair.Key is Component c && c is not Transform) CopyFields(c, (Component)pair.Value, map);
            copy.tr.SetParent(parent, false);
            // A given position is set after parenting, so it is taken in world space; with no
            // position and no parent the copy takes the source's world pose.
            if (position.HasValue) { copy.tr.position = position.Value; copy.tr.rotation = rotation; }
            else if (parent is null) { copy.tr.position = source.tr.position; copy.tr.rotation = source.tr.rotation; }
            if (!Copying)
                foreach (var go in map.Values.OfType<GameObject>()) { go.pending = Loading; }
            if (!Copying && !Loading)
                foreach (var go in map.Values.OfType<GameObject>()) Refresh(go);
            return (T)(object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, selfActive = src.selfActive };
            map[src] = go;
            foreach (var c in src.components)
            {
                if (c is Transform t)
                {
                    if (t.GetType() != typeof(Transform)) go.AddComponent(t.GetType());
                    go.tr.localPosition = t.localPosition; go.tr.localRotation = t.localRotation; go.tr.localScale = t.localScale;
                    if (t is RectTransform rt) ((RectTransform)go.tr).sizeDelta = rt.sizeDelta;
                    map[t] = go.tr;
                }
                else { var n = (Component)Create(c.GetType(), go); go.components.Add(n); map[c] = n; }
            }
            foreach (var child in src.tr.children) CopyTree(child.gameObject, map).tr.SetParent(go.tr, false);
            return go;
        }

        static Dictionary<Type, FieldInfo[]> fieldCache = new();
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to).disabled = fb.disabled;
            var type = from.GetType();
            if (!fieldCache.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    list.AddRange(t.GetFields(Members).Where(f => !f.IsLiteral && !f.IsInitOnly));
                fieldCache[type] = fields = list.ToArray();
            }
            foreach (var f in fields)
            {
                object v = f.GetValue(from), fresh = f.GetValue(to);
                bool serialized = f.IsPublic || f.Name[0] == '<' || f.IsDefined(typeof(SerializeField));
                // As the engine: what it would not serialise, and runtime listeners, start from the constructor's values.
                if (fresh != null && !f.FieldType.IsValueType && fresh is not Object && fresh is not string
                    && (!serialized || v is Events.UnityEvent || (v is ICollection && v is not IList))) v = fresh;
                else if (v is Object o) v = map.TryGetValue(o, out var m) ? m : o;
                else if (v is Array a)
                {
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) if (arr.GetValue(i) is Object e && map.TryGetValue(e, out var me)) arr.SetValue(me, i);
                    v = arr;
                }
                else if (v is IList l && v.GetType().IsGenericType)
                {
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(e is Object eo && map.TryGetValue(eo, out var me) ? me : e);
                    v = nl;
                }
                f.SetValue(to, v);
            }
        }
    }
}
