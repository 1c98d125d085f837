// Stand-in of Unity's engine: the player loop, messages, coroutines, scenes and instantiation.
// Not Unity's code: written from what the game calls, run by the host program (Host below).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float time; }
        internal class Tween { public float from, to, duration, elapsed; public bool ignoreTimeScale; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly Dictionary<CanvasRenderer, Tween> tweens = new Dictionary<CanvasRenderer, Tween>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        internal static readonly List<string> errors = new List<string>();
        internal static readonly List<string> logs = new List<string>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        internal static string pendingScene;
        internal static string sceneName = "";
        internal static float loadedAt;
        internal static bool quit;
        // While building a scene or a prefab asset, components get no messages yet.
        internal static int building, buildingAsset;
        internal static List<GameObject> built;

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject go)
        {
            if (buildingAsset > 0) { go.isAsset = true; return; }
            objects.Add(go);
            if (building > 0) built.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(o => !o.destroyed).ToArray(); }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToArray())
                foreach (var go in Tree(child.gameObject)) yield return go;
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (var go in SceneObjects())
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour b && !b.destroyed) yield return b;
        }

        internal static MethodInfo FindMethod(Type type, string name, Type[] args)
        {
            if (methodCache.TryGetValue((type, name), out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
            methodCache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a message by name; an exception is logged and the frame goes on.</summary>
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var method = FindMethod(b.GetType(), message, args.Select(a => a.GetType() == typeof(BoxCollider2D) ? typeof(Collider2D) : a.GetType()).ToArray());
            if (method == null) return;
            try { method.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
        }

        internal static void Awaken(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            c.OnAttached();
            if (c is MonoBehaviour b && building == 0 && !go.isAsset && go.activeInHierarchy) Awaken(b);
            return c;
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.active == value) return;
            var before = Tree(go).Where(o => o.activeInHierarchy).ToList();
            go.active = value;
            if (go.isAsset || building > 0) return;
            if (value)
            {
                foreach (var o in Tree(go).Where(o => o.activeInHierarchy).ToList())
                    foreach (var c in o.components.ToArray())
                        if (c is MonoBehaviour b) Awaken(b);
            }
            else
            {
                foreach (var o in before)
                    foreach (var c in o.components.ToArray())
                        if (c is MonoBehaviour b) { StopCoroutines(b); if (b.awoken) Send(b, "OnDisable"); }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = owner, methodName = name };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static void Advance(Coroutine c)
        {
            while (true)
            {
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { Debug.LogError(e.ToString()); more = false; }
                if (c.done) return;
                if (!more) { Finish(c); return; }
                object y = c.routine.Current;
                Coroutine inner = y as Coroutine;
                if (y is IEnumerator e2) inner = StartCoroutine(c.owner, e2, null);
                if (y is WaitForSeconds w) { c.waitKind = 1; c.resumeTime = Time.time + w.seconds; c.yieldFrame = Time.frameCount; return; }
                if (inner != null)
                {
                    if (inner.done) continue;
                    c.waitKind = 2;
                    inner.waiters.Add(c);
                    return;
                }
                // Any yielded value not handled above waits exactly one frame, as null does,
                // whatever its type. Unity gives its other yield instructions their own timing.
                c.waitKind = 0;
                c.yieldFrame = Time.frameCount;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (var w in c.waiters.ToArray())
                if (!w.done) Advance(w);
        }

        // ---- instantiation ----

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (value is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        /// <summary>Copies the fields Unity would serialize: public or [SerializeField] ones.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only primitive, enum, string, Object and UnityEngine struct fields are
                    // copied, along with one-dimensional arrays and Lists of these. Unity also
                    // copies the game's own [Serializable] classes and structs; here they keep
                    // their constructor values.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    if (!Serializable(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag, active = src.active };
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add((src.transform, go.transform));
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in src.transform.children) CloneTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        internal static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            building++;
            var saved = built;
            built = new List<GameObject>();
            GameObject root;
            try
            {
                root = CloneTree(src, parent, map, pairs);
                // The "(Clone)" suffix is added only for a root source or when a parent is given.
                // Unity adds it to every instantiated object.
                if (src.transform.parent == null || parent != null) root.name = src.name + "(Clone)";
                foreach (var (from, to) in pairs) CopyFields(from, to, map);
                if (position.HasValue) root.transform.position = position.Value;
            }
            finally { building--; }
            var clones = built;
            built = saved;
            if (building > 0) built.AddRange(clones);
            else AwakenAll(clones);
            return (T)map[original];
        }

        internal static void AwakenAll(List<GameObject> list)
        {
            foreach (var go in list)
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is MonoBehaviour b && !b.destroyed) Awaken(b);
        }

        // ---- destruction and scenes ----

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var o in Tree(go).Reverse().ToList())
                {
                    foreach (var c in o.components.ToArray()) DestroyNow(c);
                    o.destroyed = true;
                    objects.Remove(o);
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    StopCoroutines(b);
                    invokes.RemoveAll(i => i.owner == (object)b);
                    if (b.awoken) Send(b, "OnDestroy");
                }
                c.destroyed = true;
                if (c is CanvasRenderer r) tweens.Remove(r);
            }
            else obj.destroyed = true;
        }

        internal static void BuildScene(string name, bool sendLevelLoaded)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var go in SceneObjects())
                if (go.transform.parent == null && !go.keep) DestroyNow(go);
            contacts.RemoveWhere(p => p.Item1.destroyed || p.Item2.destroyed);
            sceneName = name;
            loadedAt = Time.unscaledTime;
            building++;
            built = new List<GameObject>();
            try { build(); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
            finally { building--; }
            var list = built;
            built = null;
            AwakenAll(list);
            if (sendLevelLoaded)
                foreach (var b in Behaviours().ToList())
                    if (b.isActiveAndEnabled) Send(b, "OnLevelWasLoaded");
        }

        // ---- the frame ----

        static bool Overlap(Collider2D a, Collider2D b)
        {
            Bounds x = a.bounds, y = b.bounds;
            return Math.Abs(x.center.x - y.center.x) <= x.extents.x + y.extents.x
                && Math.Abs(x.center.y - y.center.y) <= x.extents.y + y.extents.y;
        }

        static void SendTrigger(Collider2D to, Collider2D other, string message)
        {
            foreach (var c in to.gameObject.components.ToArray())
                if (c is MonoBehaviour b && b.isActiveAndEnabled) Send(b, message, other);
        }

        static List<Collider2D> Colliders()
        {
            return SceneObjects().Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled && !c.destroyed).ToList();
        }

        static void Physics()
        {
            var colliders = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // A trigger pair needs no Rigidbody2D here, unlike Unity. Overlap is an
                    // axis-aligned box test in which touching edges count.
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                }
            foreach (var p in contacts.ToList())
                if (!now.Contains(p))
                {
                    contacts.Remove(p);
                    if (colliders.Contains(p.Item1) && colliders.Contains(p.Item2))
                    {
                        SendTrigger(p.Item1, p.Item2, "OnTriggerExit2D");
                        SendTrigger(p.Item2, p.Item1, "OnTriggerExit2D");
                    }
                }
            foreach (var p in now)
                if (contacts.Add(p))
                {
                    SendTrigger(p.Item1, p.Item2, "OnTriggerEnter2D");
                    SendTrigger(p.Item2, p.Item1, "OnTriggerEnter2D");
                }
        }

        /// <summary>Two solid colliders don't overlap: one that moved since the last frame goes back.</summary>
        static void Solids()
        {
            // Solid colliders are never pushed apart or slid here. A solid whose object moved
            // since the last frame and now overlaps another goes back to its last position,
            // undoing the whole move: a player stepping into a wall stays at the previous frame's
            // x. Unity keeps solids apart only through a Rigidbody2D and its contact solver.
            var solids = Colliders().Where(c => !c.isTrigger).ToList();
            foreach (var a in solids)
                foreach (var b in solids)
                    if (a.gameObject != b.gameObject && a.lastPosition != null && !a.transform.position.Equals(a.lastPosition.Value) && Overlap(a, b))
                        a.transform.position = a.lastPosition.Value;
            foreach (var c in solids) c.lastPosition = c.transform.position;
        }

        internal static void Frame(float step)
        {
            Time.frameCount++;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += step;

            Physics();
            // Only Start and Update are sent each frame. FixedUpdate, LateUpdate and OnGUI never
            // run here.
            foreach (var b in Behaviours().ToList())
                if (!b.started && b.awoken && b.isActiveAndEnabled && !b.destroyed) { b.started = true; Send(b, "Start"); }
            foreach (var b in Behaviours().ToList())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, "Update");

            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.waitKind == 2 || c.yieldFrame >= Time.frameCount) continue;
                if (c.waitKind == 1 && Time.time < c.resumeTime) continue;
                Advance(c);
            }
            foreach (var inv in invokes.ToList())
                if (Time.time >= inv.time && invokes.Remove(inv) && !inv.owner.destroyed) Send(inv.owner, inv.method);
            Solids();

            foreach (var pair in tweens.ToList())
            {
                var t = pair.Value;
                t.elapsed += t.ignoreTimeScale ? step : Time.deltaTime;
                pair.Key.alpha = t.duration <= 0 ? t.to : Mathf.Lerp(t.from, t.to, t.elapsed / t.duration);
                if (t.elapsed >= t.duration) tweens.Remove(pair.Key);
            }

            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                BuildScene(name, true);
            }
            keysDown.Clear();
        }
    }

    /// <summary>
    /// The host's side of the stand-in, for the example program and the tests: scenes and prefab
    /// assets registered by name, folders, frames, keys, and what the screen shows.
    /// </summary>
    public static class Host
    {
        public static float FrameStep = 1f / 30f;
        static readonly HashSet<KeyCode> pressedOnly = new HashSet<KeyCode>();

        public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }
        public static void RegisterPrefab(string path, Func<GameObject> build) { Engine.prefabBuilders[path] = build; }

        public static string DataPath { get { return Application.dataPath; } set { Application.dataPath = value; } }
        public static string PersistentDataPath { get { return Application.persistentDataPath; } set { Application.persistentDataPath = value; } }

        public static string SceneName { get { return Engine.sceneName; } }
        /// <summary>Unscaled game time of the last scene load.</summary>
        public static float SceneLoadedAt { get { return Engine.loadedAt; } }
        public static bool QuitRequested { get { return Engine.quit; } }
        public static IReadOnlyList<string> Errors { get { return Engine.errors; } }
        public static IReadOnlyList<string> Logs { get { return Engine.logs; } }

        /// <summary>Destroys every object and forgets all running state; registrations stay.</summary>
        public static void Reset(int seed = 1)
        {
            foreach (var go in Engine.objects.ToList())
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            Engine.objects.Clear();
            Engine.coroutines.Clear();
            Engine.invokes.Clear();
            Engine.tweens.Clear();
            Engine.pendingDestroy.Clear();
            Engine.contacts.Clear();
            Engine.keysDown.Clear();
            Engine.keysHeld.Clear();
            pressedOnly.Clear();
            Engine.errors.Clear();
            Engine.logs.Clear();
            Engine.assets.Clear();
            Engine.pendingScene = null;
            Engine.sceneName = "";
            Engine.loadedAt = 0;
            Engine.quit = false;
            Time.timeScale = 1f;
            Time.time = 0;
            Time.unscaledTime = 0;
            Time.frameCount = 0;
            Random.rng = new System.Random(seed);
            PlayerPrefs.loadedFrom = null;
        }

        /// <summary>Builds the first scene at once (no OnLevelWasLoaded, as for Unity's first scene).</summary>
        public static void Start(string scene)
        {
            Application.isPlaying = true;
            Engine.BuildScene(scene, false);
        }

        public static void Frame()
        {
            foreach (var k in pressedOnly) Engine.keysHeld.Add(k);
            Engine.Frame(FrameStep);
            foreach (var k in pressedOnly) Engine.keysHeld.Remove(k);
            pressedOnly.Clear();
        }

        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameStep - 0.001);
            for (int i = 0; i < frames && !Engine.quit; i++) Frame();
        }

        /// <summary>The key goes down in the next frame and up after it.</summary>
        public static void Press(KeyCode key) { Engine.keysDown.Add(key); pressedOnly.Add(key); }
        /// <summary>The key goes down in the next frame and stays held until Release.</summary>
        public static void Hold(KeyCode key) { Engine.keysDown.Add(key); Engine.keysHeld.Add(key); }
        public static void Release(KeyCode key) { Engine.keysHeld.Remove(key); }

        public static GameObject[] Objects() { return Engine.SceneObjects().ToArray(); }

        /// <summary>Texts on active objects whose colour and renderer alpha are not transparent.</summary>
        public static List<UI.Text> VisibleTexts()
        {
            var list = new List<UI.Text>();
            foreach (var go in Engine.SceneObjects())
                foreach (var t in go.components.OfType<UI.Text>())
                    if (t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text) && t.color.a * t.canvasRenderer.GetAlpha() > 0.05f)
                        list.Add(t);
            return list;
        }

        public static Sprite MakeSprite(string name, float width, float height) { return new Sprite(width, height) { name = name }; }
    }
}
