// Stand-in for the Unity engine's player loop: the life-cycle messages (Awake, OnEnable, Start, Update,
// OnDestroy, OnApplicationQuit), coroutines, end-of-frame destruction, pointer messages to the collider under
// the pointer, Instantiate's deep copy, and scenes and prefabs registered by name. Driven a fixed step at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float STEP = 1f / 60f;

        /// <summary>When set, an exception in a script is thrown on; otherwise it is logged, as Unity does.</summary>
        public static bool ThrowScriptErrors;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool buildingAsset;

        static readonly List<Object> _destroyQueue = new List<Object>();
        static readonly List<Component> _deferredAwake = new List<Component>();
        static int _deferring;
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> _prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly List<Routine> _routines = new List<Routine>();
        internal static string pendingLevel;
        static int _frame;

        static bool _pointerDown;
        static Vector2 _pointer;
        static string _typed = string.Empty;
        static GameObject _pressed;
        static bool _overPressed;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
            public int frame;
            public string name;
        }

        // ---- registration -------------------------------------------------------------------------

        public static void RegisterScene(string name, Action build) { _scenes[name] = build; }

        public static void RegisterPrefab(string path, Func<GameObject> build) { _prefabBuilders[path] = build; }

        internal static GameObject LoadPrefab(string path)
        {
            if (_prefabs.TryGetValue(path, out GameObject prefab)) return prefab;
            if (!_prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
            buildingAsset = true;
            try { prefab = build(); }
            finally { buildingAsset = false; }
            _prefabs[path] = prefab;
            return prefab;
        }

        internal static void Register(GameObject go)
        {
            if (!go.asset) objects.Add(go);
        }

        /// <summary>Builds objects whose Awake waits until all of them, with their inspector values, exist.</summary>
        static void Build(Action build)
        {
            _deferring++;
            try { build(); }
            finally { _deferring--; }
            if (_deferring > 0) return;
            Component[] waiting = _deferredAwake.ToArray();
            _deferredAwake.Clear();
            foreach (Component c in waiting)
                if (!c.destroyed && c.gameObject.activeInHierarchy) Wake(c);
        }

        public static void LoadScene(string name)
        {
            pendingLevel = null;
            foreach (GameObject go in Roots())
                if (!go.kept) DestroyNow(go);
            FlushDestroyed();
            Application.loadedLevelName = name;
            if (_scenes.TryGetValue(name, out Action build)) Build(build);
            else Debug.LogError("Scene '" + name + "' is not registered");
        }

        // ---- driving ------------------------------------------------------------------------------

        /// <summary>The pointer goes down at a world point for the frames that follow.</summary>
        public static void Press(float x, float y) { _pointer = new Vector2(x, y); _pointerDown = true; }
        public static void Move(float x, float y) { _pointer = new Vector2(x, y); }
        public static void Release() { _pointerDown = false; }
        public static void Type(string text) { _typed += text; }

        /// <summary>The objects at the top of the scene, in the order they were made.</summary>
        public static GameObject[] Roots() => objects.Where(go => go.transform.parent == null).ToArray();

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / STEP);
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Step()
        {
            _frame++;
            // Every frame lasts exactly STEP times timeScale, unlike Unity, where deltaTime
            // follows the real frame time.
            Time.deltaTime = STEP * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.Next(_pointerDown, new Vector3(_pointer.x + Screen.width / 2f, _pointer.y + Screen.height / 2f, 0), _typed);
            _typed = string.Empty;

            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.started || !b.awoken || !b.enabled || b.destroyed || !b.gameObject.activeInHierarchy) continue;
                b.started = true;
                Send(b, "Start");
            }

            PointerMessages();

            foreach (Behaviour b in LiveBehaviours())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "Update");

            foreach (Routine r in _routines.ToArray())
            {
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { _routines.Remove(r); continue; }
                if (r.frame < _frame && Time.time >= r.resumeAt - 1e-5f) Advance(r);
            }

            FlushDestroyed();
            if (pendingLevel != null) LoadScene(pendingLevel);
        }

        public static void Quit()
        {
            foreach (Behaviour b in LiveBehaviours())
                if (b.awoken && !b.destroyed) Send(b, "OnApplicationQuit");
            foreach (GameObject go in Roots()) DestroyNow(go);
            FlushDestroyed();
            PlayerPrefs.Save();
        }

        /// <summary>Empties the scene without messages and starts time again; registrations stay.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            _routines.Clear();
            _destroyQueue.Clear();
            _prefabs.Clear();
            pendingLevel = null;
            _pointerDown = false;
            _pressed = null;
            _typed = string.Empty;
            Time.time = 0;
            Time.timeScale = 1;
            Input.Next(false, Vector3.zero, string.Empty);
            Application.loadedLevelName = string.Empty;
            PlayerPrefs.Reload();
        }

        static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components)
                    if (c is Behaviour b) list.Add(b);
            return list;
        }

        // ---- pointer ------------------------------------------------------------------------------

        static void PointerMessages()
        {
            // Only press, drag, exit-while-held and release messages are sent, and only to the
            // pressed object. There is no OnMouseEnter, OnMouseOver or OnMouseUpAsButton, and
            // moving the pointer with the button up sends nothing. Unity sends these as the
            // pointer passes over colliders.
            if (Input.GetMouseButtonDown(0))
            {
                _pressed = ObjectUnderPointer();
                _overPressed = _pressed != null;
                if (_pressed != null) SendAll(_pressed, "OnMouseDown");
            }
            else if (Input.GetMouseButton(0) && _pressed != null)
            {
                if (_overPressed && ObjectUnderPointer() != _pressed)
                {
                    _overPressed = false;
                    SendAll(_pressed, "OnMouseExit");
                }
                if (_pressed != null) SendAll(_pressed, "OnMouseDrag");
            }
            else if (Input.GetMouseButtonUp(0) && _pressed != null)
            {
                GameObject released = _pressed;
                _pressed = null;
                SendAll(released, "OnMouseUp");
            }
        }

        /// <summary>The nearest (lowest z) active object whose enabled BoxCollider2D holds the pointer.</summary>
        static GameObject ObjectUnderPointer()
        {
            GameObject best = null;
            foreach (GameObject go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy || go.layer == 2) continue;
                foreach (Component c in go.components)
                {
                    if (!(c is BoxCollider2D box) || !box.enabled) continue;
                    Bounds b = box.bounds;
                    if (_pointer.x < b.min.x || _pointer.x > b.max.x || _pointer.y < b.min.y || _pointer.y > b.max.y) continue;
                    if (best == null || go.transform.position.z <= best.transform.position.z) best = go;
                }
            }
            return best;
        }

        static void SendAll(GameObject go, string message)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && b.enabled && !b.destroyed) Send(b, message);
        }

        // ---- messages -----------------------------------------------------------------------------

        /// <summary>Calls a message on the most-derived class that declares it, whatever its visibility.</summary>
        internal static bool Send(Behaviour b, string message, params object[] args)
        {
            MethodInfo m = Find(b.GetType(), message, args.Length);
            if (m == null) return false;
            Invoke(b, m, args);
            return true;
        }

        /// <summary>Whether SendMessage reaches the object, and only through public methods, as clip and timeline events are.</summary>
        public static bool ReceivesPublicly(GameObject go, string message, int argCount)
        {
            MethodInfo[] found = go.components.OfType<Behaviour>().Where(b => !b.destroyed)
                .Select(b => Find(b.GetType(), message, argCount)).Where(m => m != null).ToArray();
            return found.Length > 0 && found.All(m => m.IsPublic);
        }

        internal static object Call(Behaviour b, string method)
        {
            MethodInfo m = Find(b.GetType(), method, 0);
            if (m == null) throw new MissingMethodException(b.GetType().Name, method);
            return m.Invoke(b, null);
        }

        static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (_methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            _methods[key] = found;
            return found;
        }

        static void Invoke(Behaviour b, MethodInfo m, object[] args)
        {
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) when (!ThrowScriptErrors)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + b.GetType().Name + "." + m.Name);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.asset || !c.gameObject.activeInHierarchy) return;
            if (_deferring > 0) _deferredAwake.Add(c);
            else Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            if (!(c is Behaviour b)) return;
            Send(b, "Awake");
            if (b.enabled && !b.destroyed) Send(b, "OnEnable");
        }

        internal static void Activated(GameObject go)
        {
            if (go.asset || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!c.awoken) Wake(c);
                else if (c is Behaviour b && b.enabled) Send(b, "OnEnable");
            }
            foreach (Transform child in go.transform.children.ToArray()) Activated(child.gameObject);
        }

        internal static void Deactivated(GameObject go)
        {
            if (go.asset) return;
            foreach (Component c in go.components.ToArray())
                if (c.awoken && c is Behaviour b && b.enabled) Send(b, "OnDisable");
            _routines.RemoveAll(r => r.owner.gameObject == go);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivated(child.gameObject);
        }

        // ---- coroutines ---------------------------------------------------------------------------

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body, string name = null)
        {
            Routine r = new Routine { owner = owner, body = body, name = name };
            _routines.Add(r);
            Advance(r);
            return new Coroutine();
        }

        internal static void StopRoutines(MonoBehaviour owner, string name) => _routines.RemoveAll(r => r.owner == owner && r.name == name);

        static void Advance(Routine r)
        {
            r.frame = _frame;
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) when (!ThrowScriptErrors)
            {
                Debug.LogError(e.GetType().Name + ": " + e.Message + " in a coroutine of " + r.owner.GetType().Name);
                more = false;
            }
            if (!more) { _routines.Remove(r); return; }
            // Only WaitForSeconds delays a coroutine here; any other yielded value, a Coroutine
            // from StartCoroutine included, resumes it on the next frame, whereas Unity waits for
            // a yielded Coroutine to finish.
            r.resumeAt = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        // ---- destruction --------------------------------------------------------------------------

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !_destroyQueue.Contains(obj)) _destroyQueue.Add(obj);
        }

        static void FlushDestroyed()
        {
            while (_destroyQueue.Count > 0)
            {
                Object obj = _destroyQueue[0];
                _destroyQueue.RemoveAt(0);
                if (obj.destroyed) continue;
                if (obj is GameObject go) DestroyNow(go);
                else if (obj is Component c) DestroyComponent(c);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            // Only OnDestroy is sent, while Unity first sends OnDisable to an enabled behaviour on
            // an active object.
            if (c.awoken && c is Behaviour b) Send(b, "OnDestroy");
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            _routines.RemoveAll(r => r.owner == c);
        }

        /// <summary>The object's own OnDestroy runs while its children are still attached, then the children go.</summary>
        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            // As for a single component, no OnDisable comes before OnDestroy here, though Unity
            // sends it to enabled behaviours of active objects, also on scene load and quit.
            foreach (Component c in go.components.ToArray())
                if (c.awoken && c is Behaviour b && !c.destroyed) Send(b, "OnDestroy");
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
            go.transform.parent?.children.Remove(go.transform);
            objects.Remove(go);
            _routines.RemoveAll(r => r.owner.gameObject == go);
            if (_pressed == go) _pressed = null;
        }

        // ---- Instantiate --------------------------------------------------------------------------

        internal static Object Clone(Object original, Vector3? position)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = null;
            Build(() =>
            {
                copy = CopyTree(source, map);
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                copy.name = source.name + "(Clone)";
                copy.transform.localPosition = position ?? source.transform.position;
                copy.transform.localScale = source.transform.localScale;
                foreach (var pair in map)
                    if (pair.Value is Component c && !(c is Transform)) ComponentAdded(c);
            });
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { layer = source.layer };
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parent = copy.transform;
                childCopy.transform.localPosition = child.localPosition;
                childCopy.transform.localScale = child.localScale;
            }
            return copy;
        }

        /// <summary>Copies what Unity serializes: all state of engine components, public fields of scripts,
        /// references into the copied tree pointed at the copies, lists copied.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(EngineLoop).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Script fields are copied whenever they are public, whatever their
                    // attributes, so public readonly and NonSerialized fields are copied too,
                    // while private SerializeField fields keep their initial values; Unity copies
                    // the latter and skips the former.
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || !(engine || f.IsPublic)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped)) return mapped;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Anything else, such as a dictionary or an instance of a serializable class, is
            // shared by reference with the original, whereas Unity gives the copy its own copy of
            // such a class and does not copy a dictionary at all.
            return value;
        }
    }
}
