// Stand-in for Unity's engine loop: scene membership, lifecycle calls by reflection (Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke by
// name, timed Destroy and Object.Instantiate's deep copy. The host steps it with Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly HashSet<GameObject> rootSet = new HashSet<GameObject>();
        static readonly HashSet<GameObject> dontDestroyOnLoad = new HashSet<GameObject>();
        static readonly HashSet<Behaviour> awoken = new HashSet<Behaviour>(), enabledCalled = new HashSet<Behaviour>(), started = new HashSet<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object target, float due)> pendingDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), Action<Component>> methodCache = new Dictionary<(Type, string), Action<Component>>();
        internal static bool creatingPrefab;

        /// <summary>Exceptions thrown by lifecycle calls, coroutines and invokes; Unity logs them and goes on.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        /// <summary>Runs the player loop for the given seconds in fixed steps.</summary>
        public static void Step(float seconds)
        {
            // Each tick runs FixedUpdate and Update exactly once, with Time.deltaTime equal to
            // fixedDeltaTime. Unity runs Update once per rendered frame with a variable deltaTime,
            // and FixedUpdate zero or more times per frame.
            int steps = Math.Max(1, (int)Math.Round(seconds / Time.fixedDeltaTime));
            for (int i = 0; i < steps; i++) Tick();
        }

        static int step;

        static void Tick()
        {
            step++;
            Time.deltaTime = Time.fixedDeltaTime;
            Time.time += Time.fixedDeltaTime;
            Time.fixedTime = Time.time;
            var live = LiveBehaviours();
            foreach (var b in live.Where(b => !started.Contains(b)).ToList())
            {
                started.Add(b);
                Call(b, "Start");
            }
            live = LiveBehaviours();
            foreach (var b in live) if (IsLive(b)) Call(b, "FixedUpdate");
            foreach (var b in live) if (IsLive(b)) Call(b, "Update");
            foreach (var co in coroutines.ToList()) Advance(co);
            coroutines.RemoveAll(c => c.done);
            foreach (var inv in invokes.Where(i => i.due <= Time.time + 1e-5f).ToList())
            {
                invokes.Remove(inv);
                if (inv.owner) Call(inv.owner, inv.method);
            }
            foreach (var b in live) if (IsLive(b)) Call(b, "LateUpdate");
            foreach (var d in pendingDestroys.Where(d => d.due <= Time.time + 1e-5f).ToList())
            {
                pendingDestroys.Remove(d);
                DestroyNow(d.target);
            }
        }

        static bool IsLive(Behaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && b.gameObject.inScene;

        /// <summary>Enabled behaviours on active objects in the scene, in hierarchy order.</summary>
        static List<Behaviour> LiveBehaviours()
        {
            var live = new List<Behaviour>();
            foreach (var g in ActiveSceneObjects())
                foreach (var c in g.components)
                    if (c is Behaviour b && !b.destroyed && b.enabled) live.Add(b);
            return live;
        }

        static List<GameObject> ActiveSceneObjects()
        {
            var found = new List<GameObject>();
            var stack = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--) if (roots[i].activeSelf) stack.Push(roots[i].transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                found.Add(t.gameObject);
                for (int i = t.children.Count - 1; i >= 0; i--) if (t.children[i].gameObject.activeSelf) stack.Push(t.children[i]);
            }
            return found;
        }

        public static IEnumerable<GameObject> SceneObjects() => roots.ToList().SelectMany(r => r.transform.SelfAndDescendants()).Select(t => t.gameObject);
        internal static IEnumerable<Component> SceneComponents() => ActiveSceneObjects().SelectMany(g => g.components).Where(c => !c.destroyed);

        internal static void AddRoot(GameObject g) { if (rootSet.Add(g)) roots.Add(g); }
        internal static void RemoveRoot(GameObject g) { if (rootSet.Remove(g)) roots.Remove(g); }
        internal static bool IsSceneRoot(GameObject g) => rootSet.Contains(g);

        /// <summary>The named parameterless method of the type or its bases (private ones too), compiled once.</summary>
        static Action<Component> Find(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var call)) return call;
            MethodInfo m = null;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m != null)
            {
                var self = System.Linq.Expressions.Expression.Parameter(typeof(Component));
                // A message declared as IEnumerator is called, but its iterator is never stepped,
                // whereas Unity runs an IEnumerator Start as a coroutine.
                call = System.Linq.Expressions.Expression.Lambda<Action<Component>>(
                    System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Convert(self, m.DeclaringType), m), self).Compile();
            }
            return methodCache[(type, name)] = call;
        }

        static void Call(Component c, string name)
        {
            var call = Find(c.GetType(), name);
            // A name with no matching parameterless method is skipped silently, so an Invoke of a
            // missing method does nothing here, whereas Unity logs an error.
            if (call == null) return;
            try { call(c); }
            catch (Exception e) { Report(e); }
        }

        static void Report(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine("[Error] " + e);
        }

        /// <summary>Awake and OnEnable for every behaviour of a subtree that has just become live.</summary>
        internal static void Enter(GameObject g)
        {
            if (g == null || !g.inScene || !g.activeInHierarchy) return;
            foreach (var t in g.transform.SelfAndDescendants().ToList())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList()) Wake(b);
            }
        }

        static void Wake(Behaviour b)
        {
            if (b.destroyed) return;
            if (awoken.Add(b)) Call(b, "Awake");
            if (b.enabled && !b.destroyed && enabledCalled.Add(b)) Call(b, "OnEnable");
        }

        static void Sleep(GameObject g)
        {
            foreach (var t in g.transform.SelfAndDescendants().ToList())
                foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList())
                    if (enabledCalled.Remove(b)) Call(b, "OnDisable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b && c.gameObject.inScene && c.gameObject.activeInHierarchy) Wake(b);
        }

        internal static void ActiveChanged(GameObject g, bool nowActive)
        {
            if (!g.inScene) return;
            if (nowActive) Enter(g); else Sleep(g);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.inScene || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else if (enabledCalled.Remove(b)) Call(b, "OnDisable");
        }

        internal static void HierarchyChanged(GameObject g, bool wasLive)
        {
            bool nowLive = g.inScene && g.activeInHierarchy;
            if (!wasLive && nowLive) Enter(g);
            else if (wasLive && !nowLive) Sleep(g);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            GameObject g = obj as GameObject ?? (obj as Component)?.gameObject;
            // A zero-delay Destroy of an object outside the scene takes effect immediately here,
            // while Unity delays every Destroy until after the current Update loop.
            if (t <= 0f && (g == null || !g.inScene)) DestroyNow(obj);
            else pendingDestroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                // Every part gets its OnDestroy while its siblings can still be found.
                var parts = g.transform.SelfAndDescendants().Reverse().SelectMany(t => t.gameObject.components.ToList()).ToList();
                foreach (var c in parts) DestroyComponent(c);
                foreach (var c in parts) c.destroyed = true;
                g.transform.GetParent()?.children.Remove(g.transform);
                RemoveRoot(g);
                dontDestroyOnLoad.Remove(g);
                foreach (var t in g.transform.SelfAndDescendants().ToList()) t.gameObject.destroyed = true;
            }
            else if (obj is Component c)
            {
                if (c is Transform) DestroyNow(c.gameObject);
                else { DestroyComponent(c); c.destroyed = true; c.gameObject.components.Remove(c); }
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (enabledCalled.Remove(b)) Call(b, "OnDisable");
                if (awoken.Remove(b)) Call(b, "OnDestroy");
                started.Remove(b);
                if (b is MonoBehaviour mb) { StopCoroutines(mb); CancelInvoke(mb); }
            }
        }

        internal static void MarkDontDestroyOnLoad(Object obj)
        {
            GameObject g = obj as GameObject ?? (obj as Component)?.gameObject;
            if (g != null) dontDestroyOnLoad.Add(g.transform.root.gameObject);
        }
        public static bool IsDontDestroyOnLoad(GameObject g) => g != null && dontDestroyOnLoad.Contains(g.transform.root.gameObject);

        /// <summary>Destroys every scene root but the given ones, kept or not.</summary>
        public static void ResetScene(ICollection<GameObject> keep)
        {
            foreach (var g in roots.ToList()) if (!keep.Contains(g)) DestroyNow(g);
        }

        /// <summary>Destroys every scene root that is not kept across scene loads.</summary>
        public static void UnloadScene()
        {
            foreach (var g in roots.ToList()) if (!dontDestroyOnLoad.Contains(g)) DestroyNow(g);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner) { foreach (var co in coroutines.Where(c => c.owner == (object)owner)) co.done = true; }

        static void Advance(Coroutine co)
        {
            if (co.done) return;
            if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
            if (co.yieldedStep == step || Time.time + 1e-5f < co.waitUntil) return;
            while (co.stack.Count > 0)
            {
                bool moved;
                try { moved = co.stack.Peek().MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                object current = co.stack.Peek().Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                // Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included, just
                // resumes on the next tick. Unity resumes WaitForEndOfFrame later in the same
                // frame.
                if (current is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                co.yieldedStep = step;
                return;
            }
            co.done = true;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time) => invokes.Add((owner, method, Time.time + time));
        internal static void CancelInvoke(MonoBehaviour owner) => invokes.RemoveAll(i => i.owner == (object)owner);

        /// <summary>A deep copy of a prefab that stays out of the scene (a new prefab).</summary>
        public static GameObject ClonePrefab(GameObject original, string name)
        {
            var copy = Copy(original, out _);
            copy.name = name;
            return copy;
        }

        /// <summary>A new empty prefab (outside the scene).</summary>
        public static GameObject CreatePrefab(string name)
        {
            creatingPrefab = true;
            try { return new GameObject(name); }
            finally { creatingPrefab = false; }
        }

        internal static T Instantiate<T>(T original, Transform parent, bool enter) where T : Object
        {
            if (original is ScriptableObject so) return (T)CopyValue(so, new Dictionary<object, object>(), true);
            if (original is Material material) return (T)(object)new Material(material);
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var copy = Copy(source, out var map);
            copy.name = source.name + "(Clone)";
            foreach (var t in copy.transform.SelfAndDescendants()) t.gameObject.prefab = false;
            if (parent != null) copy.transform.SetParent(parent, false);
            else
            {
                AddRoot(copy);
                if (enter) Enter(copy);
            }
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>();
            creatingPrefab = true;
            GameObject copy;
            try { copy = CopyTree(source, map); }
            finally { creatingPrefab = false; }
            foreach (var pair in map.ToList())
                if (pair.Key is Component from) CopyFields(from, pair.Value, from.GetType(), map);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var g = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            if (!source.activeSelf) g.SetActive(false);
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (var c in source.components.Where(c => !c.destroyed && !(c is Transform)))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = g;
                g.components.Add(nc);
                map[c] = nc;
                if (c is Behaviour b && !b.enabled) ((Behaviour)nc).enabled = false;
            }
            foreach (var child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(g.transform, false);
            return g;
        }

        static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f) || (from.GetType().IsValueType && !f.IsStatic)) f.SetValue(to, CopyValue(f.GetValue(from), map, false));
        }

        static object CopyValue(object value, Dictionary<object, object> map, bool copyScriptable)
        {
            switch (value)
            {
                case null: return null;
                case string _: return value;
                case ScriptableObject so when copyScriptable:
                    var soCopy = Activator.CreateInstance(so.GetType(), true);
                    ((Object)soCopy).name = so.name;
                    CopyFields(so, soCopy, so.GetType(), map);
                    return soCopy;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map, false), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map, false));
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            if (type.IsValueType)
            {
                object boxed = value;
                CopyFields(value, boxed, type, map);
                return boxed;
            }
            if (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type))
            {
                var copy = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, CopyValue(f.GetValue(value), map, false));
                return copy;
            }
            return value;
        }
    }
}
