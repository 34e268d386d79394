// Stand-in for the Unity player loop: the scene's objects, the frame loop (Awake/OnEnable/Start/FixedUpdate/Update/
// LateUpdate), coroutines, Invoke, deferred destruction, Instantiate's copy and the inspector's serialized defaults.
// The console host drives it: Frame/Run, Quit, Pause and Prefab are its public face.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, Array> liveCache = new Dictionary<Type, Array>();
        static GameObject[] sceneCache;
        static readonly Assembly stubs = typeof(Engine).Assembly;
        static float fixedClock;

        class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public Action action;
            public float at;
        }

        /// <summary>Set by Application.Quit; the host ends after it.</summary>
        public static bool QuitRequested { get; internal set; }

        // ---- host's face ----

        /// <summary>A prefab asset: it and what is parented under it stay out of the scene until instantiated.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.isAssetRoot = true;
            Changed();
            return go;
        }

        public static void Run(float seconds, float step = 0.05f)
        {
            while (seconds > 1e-6f)
            {
                float dt = Math.Min(step, seconds);
                Frame(dt);
                seconds -= dt;
            }
        }

        public static void Frame(float dt)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.destroyed || mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
            }
            // There is no cap like Unity's Time.maximumDeltaTime, so one long dt runs every fixed
            // step it covers, back to back.
            while (Time.timeScale > 0f && fixedClock + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                fixedClock += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                CallAll("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            CallAll("Update");
            RunTimers();
            RunCoroutines();
            CallAll("LateUpdate");
            foreach (var pending in pendingDestroy.ToArray())
            {
                if (pending.Value > Time.time) continue;
                pendingDestroy.Remove(pending);
                DestroyNow(pending.Key);
            }
            Time.frameCount++;
        }

        public static void Quit()
        {
            foreach (var mb in behaviours.ToArray()) if (mb.awoken && !mb.destroyed) Call(mb, "OnApplicationQuit");
        }

        public static void Pause(bool paused)
        {
            foreach (var mb in behaviours.ToArray()) if (mb.awoken && !mb.destroyed) Call(mb, "OnApplicationPause", paused);
        }

        // ---- messages ----

        static MethodInfo Method(Type type, string name)
        {
            var key = (type, name);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
            methods[key] = found;
            return found;
        }

        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            var m = Method(mb.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            var actual = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) actual[i] = i < args.Length ? args[i] : ps[i].DefaultValue;
            try
            {
                return m.Invoke(mb, actual);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static void CallAll(string name)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled && Method(mb.GetType(), name) != null) Call(mb, name);
        }

        /// <summary>
        /// A method that no component has is silently skipped, unlike Unity's SendMessage, whose
        /// default RequireReceiver option logs an error.
        /// </summary>
        internal static void SendMessageTo(GameObject go, string method, params object[] args)
        {
            if (go == null) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed) Call(mb, method, args);
        }

        // ---- lifecycle ----

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
            Changed();
        }

        /// <summary>The scene's objects, their activity or their components changed: the cached queries are stale.</summary>
        internal static void Changed()
        {
            sceneCache = null;
            liveCache.Clear();
        }

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            behaviours.Add(mb);
            if (!c.gameObject.IsAsset && c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            Changed();
            if (go.IsAsset) return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (nowActive) Wake(mb);
                else
                {
                    Sleep(mb);
                    StopCoroutines(mb, r => true);
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, nowActive);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb);
            else Sleep(mb);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            Changed();
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                var parent = go.transform.parentT;
                if (parent != null) parent.children.Remove(go.transform);
                gameObjects.Remove(go);
                Changed();
            }
            else if (obj is Component c)
            {
                // Destroying a Transform does nothing and logs nothing, whereas Unity refuses it
                // with an error.
                if (c is Transform) return;
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken)
                {
                    Sleep(mb);
                    Call(mb, "OnDestroy");
                }
                StopCoroutines(mb, r => true);
                CancelInvokes(mb, null);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        // ---- queries ----

        internal static IEnumerable<GameObject> SceneGameObjects()
        {
            return sceneCache ?? (sceneCache = gameObjects.Where(g => !g.destroyed && g.activeInHierarchy && !g.IsAsset).ToArray());
        }

        /// <summary>Every scene object, active or not (the host's find and show).</summary>
        internal static IEnumerable<GameObject> AllSceneGameObjects()
        {
            return gameObjects.Where(g => !g.destroyed && !g.IsAsset).ToArray();
        }

        internal static IEnumerable<T> Live<T>() where T : Component
        {
            if (!liveCache.TryGetValue(typeof(T), out var live))
                liveCache[typeof(T)] = live = SceneGameObjects().SelectMany(g => g.components.OfType<T>()).Where(c => !c.destroyed).ToArray();
            return ((T[])live).Where(c => !c.destroyed);
        }

        internal static IEnumerable<Object> SceneObjects(Type type, bool includeInactiveAndAssets)
        {
            var gos = includeInactiveAndAssets ? gameObjects.Where(g => !g.destroyed).ToArray() : SceneGameObjects();
            // For Object or any other type that a GameObject fits, only GameObjects come back, not
            // the components that Unity's search for Object would include as well.
            if (type.IsAssignableFrom(typeof(GameObject))) return gos;
            return gos.SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        internal static GameObject Find(string name)
        {
            if (name.StartsWith("/")) name = name.Substring(1);
            int slash = name.IndexOf('/');
            if (slash < 0) return SceneGameObjects().FirstOrDefault(g => g.name == name);
            string first = name.Substring(0, slash);
            foreach (var root in SceneGameObjects().Where(g => g.transform.parentT == null && g.name == first))
            {
                var found = root.transform.Find(name.Substring(slash + 1));
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }
            return null;
        }

        // ---- coroutines and timers ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner && which(c)).ToArray())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        static bool Waiting(Coroutine co)
        {
            switch (co.waitingOn)
            {
                case WaitForSeconds _: return Time.time + 1e-5f < co.resumeAt;
                case Coroutine other: return !other.done;
                case CustomYieldInstruction custom: return custom.keepWaiting;
                case AsyncOperation op: return !op.isDone;
                default: return false;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && !Waiting(co)) Step(co);
        }

        static void Step(Coroutine co)
        {
            co.waitingOn = null;
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    co.stack.Clear();
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = current;
                if (current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
                if (current is Coroutine || current is CustomYieldInstruction || current is AsyncOperation) { if (Waiting(co)) return; continue; }
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            timers.Add(new Timer { owner = owner, method = method, at = Time.time + time });
        }

        internal static void After(float seconds, Action action)
        {
            timers.Add(new Timer { action = action, at = Time.time + seconds });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            timers.RemoveAll(t => t.owner == (object)owner && (method == null || t.method == method));
        }

        static void RunTimers()
        {
            foreach (var t in timers.OrderBy(t => t.at).ToArray())
            {
                if (t.at > Time.time + 1e-5f || !timers.Contains(t)) continue;
                timers.Remove(t);
                // An Invoke whose method name matches nothing ends here without a word, while
                // Unity logs that the method couldn't be called.
                if (t.action != null)
                {
                    try { t.action(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                else if (!t.owner.destroyed) Call(t.owner, t.method);
            }
        }

        // ---- serialized fields: the inspector's defaults and Instantiate's copy ----

        static bool Serialized(FieldInfo f, bool stubType)
        {
            if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), true)) return false;
            if (stubType) return true;
            return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            // Any struct counts as serializable here, whereas Unity serializes only its own
            // structs and those marked [Serializable].
            if (t.IsValueType) return true;
            return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        internal static void SetSerializedDefaults(object target, int depth = 0)
        {
            if (target.GetType().Assembly == stubs || depth > 7) return;
            foreach (var f in Fields(target.GetType()))
            {
                if (!Serialized(f, false) || f.GetValue(target) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType) f.SetValue(target, Activator.CreateInstance(t));
                else if (!typeof(Object).IsAssignableFrom(t) && !t.IsValueType && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var value = Activator.CreateInstance(t);
                    SetSerializedDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var plain = original.ShallowCopy();
                plain.name = original.name + "(Clone)";
                return plain;
            }
            var sourceRoot = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copyRoot = CopyTree(sourceRoot, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, map);
            copyRoot.name = sourceRoot.name + "(Clone)";
            var t = copyRoot.transform;
            var scale = t.localScale;
            if (position.HasValue)
            {
                t.localPosition = position.Value;
                t.localRotation = rotation.Value;
                if (parent != null) t.SetParent(parent, true);
                t.localScale = scale;
            }
            else if (parent != null)
            {
                if (worldSpace)
                {
                    var wp = sourceRoot.transform.position;
                    var wr = sourceRoot.transform.rotation;
                    t.SetParent(parent, false);
                    t.position = wp;
                    t.rotation = wr;
                    t.localScale = scale;
                }
                else t.SetParent(parent, false);
            }
            foreach (var go in Tree(copyRoot)) Register(go);
            foreach (var go in Tree(copyRoot))
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    behaviours.Add(mb);
                    if (go.activeInHierarchy) Wake(mb);
                }
            return map[original];
        }

        static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToArray())
                foreach (var go in Tree(child.gameObject)) yield return go;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var st = source.transform;
            var transform = (Transform)Activator.CreateInstance(st.GetType(), true);
            CopyFields(st, transform, map);
            var copy = new GameObject(source.name, transform) { tag = source.tag, layer = source.layer };
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[st] = transform;
            foreach (var c in source.components)
            {
                if (c == st || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (var child in st.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentT = transform;
                transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            bool stub = from.GetType().Assembly == stubs;
            foreach (var f in Fields(from.GetType()))
                if (Serialized(f, stub)) f.SetValue(to, CopyValue(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t))
            {
                var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
