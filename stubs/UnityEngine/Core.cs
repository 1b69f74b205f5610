// Stand-in for Unity's engine core: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, coroutines
// and the frame loop (class Engine). A plain simulated engine: no renderer, no scenes, fixed time step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name = "";
        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj, float t = 0) => Engine.ScheduleDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// Does nothing in this stub, which has no scenes to unload. Unity instead marks the object
        /// to survive a scene load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, (position, rotation));

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object =>
            Engine.objects.Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy))
                .SelectMany(g => g.comps).OfType<T>().Where(c => !c.destroyed).ToArray();
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true;
        /// <summary>
        /// Any string is stored here. Unity throws when the tag is not defined in the project, and
        /// CompareTag below only compares strings where Unity reports an undefined tag.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer;
        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            Engine.Attach(this, components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                var old = transform;
                var rt = new RectTransform();
                Engine.Attach(this, rt, 0);
                comps.Remove(old);
                rt.Adopt(old);
                old.destroyed = true;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type);
            Engine.FillNulls(c, 0);
            Engine.Attach(this, c);
            if (activeInHierarchy && c is MonoBehaviour mb) Engine.Activate(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => comps.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Engine.Tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        /// <summary>
        /// Unity's GetComponentsInParent skips inactive objects by default. This walks every
        /// ancestor whatever its active state, and only destroyed components are left out, by
        /// GetComponents.
        /// </summary>
        public T[] GetComponentsInParent<T>() { var l = new List<T>(); for (var t = transform; t != null; t = t.parent) l.AddRange(t.gameObject.GetComponents<T>()); return l.ToArray(); }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>
        /// Unlike Unity, this also delivers the message to a deactivated object, since nothing here
        /// checks activeInHierarchy.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (var mb in comps.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed) continue;
                var m = Engine.FindMethod(mb.GetType(), methodName, value);
                if (m == null) continue;
                found = true;
                Engine.Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>() => go.GetComponentsInParent<T>();
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public virtual bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && go != null && go.activeInHierarchy && mb.awoken)
                {
                    if (value) Engine.Enable(mb); else Engine.Call(mb, "OnDisable");
                }
            }
        }
        public bool isActiveAndEnabled => enabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal Action update, lateUpdate;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartRoutine(this, routine);
        }
        /// <summary>
        /// A name with no matching method makes FindMethod return null, so this line throws
        /// NullReferenceException. Unity instead logs an error that the coroutine couldn't be
        /// started.
        /// </summary>
        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), methodName, null).Invoke(this, null));
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        /// <summary>
        /// Stops every coroutine running that enumerator, whichever behaviour started it. Unity's
        /// StopCoroutine acts only on coroutines of the behaviour it is called on.
        /// </summary>
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.routines) if (c.routine == routine) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in Engine.routines) if (c.owner == this) c.done = true; }
        /// <summary>
        /// When the time comes, a name with no parameterless method is dropped silently through
        /// Engine.Call. Unity logs that the method couldn't be called.
        /// </summary>
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal object wait;
        internal float waitUntil;
        internal int frame;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// These are public fields here, where Unity has properties. So code such as
        /// transform.localPosition.x = 1 compiles and takes effect in this stub, but is a compile
        /// error against Unity.
        /// </summary>
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal void Adopt(Transform old)
        {
            localPosition = old.localPosition; localRotation = old.localRotation; localScale = old.localScale;
            _parent = old._parent;
            if (_parent != null) _parent.children[_parent.children.IndexOf(old)] = this;
            foreach (var c in old.children) { children.Add(c); c._parent = this; }
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root => _parent == null ? this : _parent.root;
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == _parent) return;
            var pos = position; var rot = rotation; var scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !was);
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = (_parent == null ? p : _parent.InverseTransformPoint(p)) - localPosition;
            local = Quaternion.Inverse(localRotation) * local;
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);
        public void SetSiblingIndex(int i) { if (_parent == null) return; _parent.children.Remove(this); _parent.children.Insert(Math.Min(i, _parent.children.Count), this); }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    /// <summary>
    /// Holds only anchoredPosition and sizeDelta. Unlike Unity's RectTransform it has no anchors,
    /// pivot or rect, and no layout moves it, so anchoredPosition is just the x and y of
    /// localPosition.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 sizeDelta;
    }

    /// <summary>The host's frame loop: what the Unity player does each frame, on a fixed simulated step.</summary>
    public static class Engine
    {
        /// <summary>
        /// Each Frame advances time by this fixed step and raises FixedStep exactly once. Unity's
        /// frames vary in length, and its fixed update may run zero or several times per frame at
        /// its own interval.
        /// </summary>
        public const float Step = 1f / 30;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>(); // enabled, waiting for their Start
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static event Action FixedStep, AfterUpdate, Cleared;

        public static void RegisterPrefab(string path, GameObject prefab) => prefabs[path] = prefab;
        internal static GameObject Prefab(string path) => prefabs.TryGetValue(path, out var p) ? p : null;

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += Step) Frame();
        }

        public static void Frame()
        {
            Time.Advance(Step);
            RunStarts(); // as in Unity, objects made last frame start before the physics step
            FixedStep?.Invoke();
            RunStarts();
            foreach (var mb in behaviours.ToArray())
                if (mb.update != null && mb.started && mb.isActiveAndEnabled && !mb.destroyed) Guard(mb.update);
            RunStarts();
            RunRoutines();
            foreach (var i in invokes.Where(i => i.time <= Time.time).ToArray())
            {
                invokes.Remove(i);
                if (!i.owner.destroyed) Call(i.owner, i.method);
            }
            AfterUpdate?.Invoke();
            foreach (var mb in behaviours.ToArray())
                if (mb.lateUpdate != null && mb.started && mb.isActiveAndEnabled && !mb.destroyed) Guard(mb.lateUpdate);
            foreach (var d in destroys.Where(d => d.time <= Time.time).ToArray())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        public static void Clear()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); pending.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear(); prefabs.Clear();
            Time.Reset();
            Input.SetPointer(false, default);
            Input.EndFrame();
            PlayerPrefs.Reset();
            Resources.Reset();
            Cleared?.Invoke();
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Attach(GameObject g, Component c, int index = -1)
        {
            c.go = g;
            if (index < 0) g.comps.Add(c); else g.comps.Insert(index, c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                mb.update = Delegate<Action>(mb, "Update");
                mb.lateUpdate = Delegate<Action>(mb, "LateUpdate");
            }
        }

        static T Delegate<T>(object target, string name) where T : System.Delegate
        {
            var m = FindMethod(target.GetType(), name, null);
            if (m == null || m.GetParameters().Length != 0) return null;
            if (m.ReturnType == typeof(void)) return (T)System.Delegate.CreateDelegate(typeof(T), target, m);
            return (T)(System.Delegate)(Action)(() => m.Invoke(target, null));
        }

        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            var key = (type, name + "/" + (arg == null ? "" : arg.GetType().FullName));
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethod).ToArray();
                found = ms.FirstOrDefault(m => m.GetParameters().Length == 1 && arg != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
                    ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
                if (found != null) break;
            }
            return methods[key] = found;
        }

        internal static object Call(MonoBehaviour mb, string name) { var m = FindMethod(mb.GetType(), name, null); return m == null ? null : Call(mb, m, null); }
        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.SelectMany(c => Tree(c.gameObject)));

        internal static void ActiveChanged(GameObject g, bool now)
        {
            foreach (var o in Tree(g).ToArray())
            {
                bool on = true;
                for (var t = o.transform; t.gameObject != g; t = t.parent) on &= t.gameObject.active;
                if (!on) continue;
                foreach (var mb in o.comps.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed) continue;
                    if (now) Activate(mb);
                    else
                    {
                        if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
                        foreach (var r in routines) if (r.owner == mb) r.done = true;
                    }
                }
            }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }
        internal static void Enable(MonoBehaviour mb)
        {
            if (!mb.started && !pending.Contains(mb)) pending.Add(mb);
            Call(mb, "OnEnable");
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                pending.RemoveAll(b => b.destroyed);
                var todo = pending.Where(b => b.isActiveAndEnabled).ToArray();
                if (todo.Length == 0) return;
                foreach (var mb in todo)
                {
                    pending.Remove(mb);
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator e && mb.gameObject.activeInHierarchy) StartRoutine(mb, e);
                }
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = owner };
            routines.Add(c);
            Advance(c);
            return c.done ? null : c; // Unity returns null for a coroutine that ended in its first step
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more)
            {
                c.done = true; // as in Unity, what waits on it goes on in the same frame
                foreach (var w in routines.Where(w => w.wait == c && !w.done && !w.owner.destroyed).ToArray()) Advance(w);
                return;
            }
            c.frame = Time.frameCount;
            c.wait = c.routine.Current;
            if (c.wait is WaitForSeconds ws) c.waitUntil = Time.time + ws.seconds;
            else if (c.wait is WaitForSecondsRealtime wr) c.waitUntil = Time.unscaledTime + wr.seconds;
            else if (c.wait is IEnumerator nested) c.wait = StartRoutine(c.owner, nested);
        }

        static void RunRoutines()
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done || c.owner.destroyed) { c.done = true; continue; }
                if (c.frame >= Time.frameCount) continue;
                bool ready = c.wait switch
                {
                    WaitForSeconds _ => Time.time >= c.waitUntil - 1e-5f,
                    WaitForSecondsRealtime _ => Time.unscaledTime >= c.waitUntil - 1e-5f,
                    Coroutine inner => inner.done,
                    _ => true,
                };
                if (ready) Advance(c);
            }
            routines.RemoveAll(c => c.done);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null)) destroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (var c in g.transform.children.ToArray()) DestroyNow(c.gameObject);
                bool active = g.activeInHierarchy;
                foreach (var c in g.comps.ToArray()) Kill(c, active);
                g.transform._parent?.children.Remove(g.transform);
                g.destroyed = true;
                objects.Remove(g);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                Kill(c, c.gameObject.activeInHierarchy);
                c.gameObject.comps.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Kill(Component c, bool active)
        {
            if (c is MonoBehaviour mb)
            {
                if (active && mb.enabled && mb.awoken) Call(mb, "OnDisable");
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                foreach (var r in routines) if (r.owner == mb) r.done = true;
                invokes.RemoveAll(i => i.owner == mb);
            }
            c.destroyed = true;
        }

        // ---- serialization rules shared by Instantiate, AddComponent and JsonUtility ----
        static bool IsStub(Type t) => t.Assembly == typeof(Engine).Assembly;

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (IsStub(t) && t != typeof(Transform)) { yield return f; continue; }
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)) yield return f;
                }
        }

        internal static bool Serializable(Type t)
        {
            // Looser than Unity: a jagged array such as int[][] or a nested List<List<int>> passes
            // here, because each level checks only its element type. Unity does not serialize
            // nested arrays or lists. Multidimensional arrays are refused, as in Unity.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t != typeof(object) && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(System.Delegate).IsAssignableFrom(t) && !t.IsGenericTypeDefinition);
        }

        internal static void FillNulls(object o, int depth)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(o.GetType()))
            {
                var v = f.GetValue(o);
                var t = f.FieldType;
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) continue;
                    else if (t.IsClass && Serializable(t) && t.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(t);
                    else continue;
                    f.SetValue(o, v);
                }
                if (t.IsClass && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !IsStub(o.GetType()) && v.GetType().IsDefined(typeof(SerializableAttribute), false))
                    FillNulls(v, depth + 1);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return arr;
            }
            var t = v.GetType();
            if (t.IsValueType || depth > 7 || typeof(System.Delegate).IsAssignableFrom(t)) return v;
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var e in list) copy.Add(CopyValue(e, map, depth));
                return copy;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || t.GetConstructor(Type.EmptyTypes) == null) return v;
            var n = Activator.CreateInstance(t);
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsNotSerialized) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
            return n;
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType());
                foreach (var f in SerializedFields(so.GetType())) f.SetValue(copy, CopyValue(f.GetValue(so), new Dictionary<Object, Object>(), 0));
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var srcRoot = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(srcRoot, map);
            root.name = srcRoot.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component src && !(src is Transform))
                    foreach (var f in SerializedFields(src.GetType()))
                        f.SetValue(pair.Value, CopyValue(f.GetValue(src), map, 0));
            var rt = root.transform;
            if (at != null)
            {
                rt.SetParent(parent, false);
                rt.position = at.Value.pos; rt.rotation = at.Value.rot;
            }
            else if (parent != null && worldStays)
            {
                rt.SetParent(parent, false);
                rt.position = srcRoot.transform.position; rt.rotation = srcRoot.transform.rotation;
            }
            else rt.SetParent(parent, false);
            if (root.activeInHierarchy) { root.active = false; root.SetActive(true); }
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            if (src.transform is RectTransform srt) { g.AddComponent(typeof(RectTransform)); ((RectTransform)g.transform).sizeDelta = srt.sizeDelta; }
            g.active = src.active;
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (var c in src.comps.Skip(1))
            {
                if (c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType());
                Attach(g, n);
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                map[c] = n;
            }
            foreach (var child in src.transform.children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform._parent = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }
    }
}
