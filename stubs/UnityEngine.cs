// Stand-in for the Unity engine (namespace UnityEngine): a plain stand-in so the project's code runs
// without the real engine. Host is the host's side: it builds scenes, runs frames and resets the world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        internal string nameV = "";
        internal bool destroyed;

        public virtual string name { get { return nameV; } set { nameV = value; } }

        static bool Dead(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Host.Instantiate(original, null, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Host.Instantiate(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Host.Instantiate(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Host.Instantiate(original, parent, false, Vector3.zero, Quaternion.identity); }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj != null)
            {
                Host.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.keep = true;
        }

        /// <summary>
        /// Only components are ever returned, sorted by creation order, so searching for GameObject
        /// gives an empty array; Unity's FindObjectsOfType also finds active GameObjects and
        /// promises no order.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Component> found = new List<Component>();
            foreach (HashSet<GameObject> set in Host.names.Values)
            {
                foreach (GameObject go in set)
                {
                    foreach (Component c in go.comps)
                    {
                        if (type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled) && go.activeInHierarchy)
                        {
                            found.Add(c);
                        }
                    }
                }
            }
            return found.OrderBy(c => c.order).ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectsOfType(typeof(T)).FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>(3);
        internal Transform rt;
        internal bool self = true, keep;
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag isn't defined in the
        /// project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            nameV = name ?? "";
            // Every GameObject built here gets a RectTransform, where Unity's new GameObject gets
            // a plain Transform, so GetComponent<RectTransform>() finds one on any object made in
            // code.
            Host.Register(new RectTransform(), this);
            Host.Index(this, true);
        }

        internal GameObject(GameObject source)
        {
            nameV = source.nameV;
            self = source.self;
            tag = source.tag;
        }

        public override string name
        {
            get { return nameV; }
            set
            {
                if (!destroyed) Host.Index(this, false);
                nameV = value ?? "";
                if (!destroyed) Host.Index(this, true);
            }
        }

        public Transform transform { get { return rt; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return self; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = rt; t != null; t = t.parentT)
                {
                    if (!t.go.self) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            Host.ActivityChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Host.Register(c, this);
            if (activeInHierarchy) Host.Awaken(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps)
            {
                if (c is T) return (T)(object)c;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            // The object's own component is returned even when the object is inactive; Unity's
            // GetComponentInChildren without includeInactive returns only components on active
            // GameObjects.
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in rt.kids)
            {
                if (includeInactive || child.go.self)
                {
                    found = child.go.GetComponentInChildren<T>(includeInactive);
                    if (found != null) return found;
                }
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            HashSet<GameObject> set;
            // Only the whole name is matched; Unity's GameObject.Find also takes a path of names
            // joined by '/'.
            if (name != null && Host.names.TryGetValue(name, out set))
            {
                foreach (GameObject go in set)
                {
                    if (go.activeInHierarchy) return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal int order;
        internal bool awoken, started;
        internal Host.TypeInfo ti;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.rt; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled { get { return en; } set { en = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Host.Method(GetType(), methodName);
            return Host.StartCoroutine(this, m == null ? null : (IEnumerator)Host.Call(this, m), methodName);
        }

        public void StopCoroutine(Coroutine routine) { Host.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, c => c.root == routine); }
        public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => c.method == methodName); }
        public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new Host.Timer { target = this, method = methodName, due = Time.time + time });
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> kids = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            // World position is the parent's position plus its lossy scale times localPosition,
            // with rotation ignored; Unity also rotates by the parent. Example: parent at (1,0,0)
            // with scale 2, turned 90° about z, and child local (1,0,0) gives (3,0,0) here but
            // (1,2,0) in Unity.
            get { return parentT == null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition); }
            set
            {
                if (parentT == null) { localPosition = value; return; }
                Vector3 s = parentT.lossyScale, o = parentT.position;
                localPosition = new Vector3(Div(value.x - o.x, s.x), Div(value.y - o.y, s.y), Div(value.z - o.z, s.z));
            }
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Euler(value.eulerAngles - parentT.rotation.eulerAngles); }
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentT != null) t = t.parentT;
                return t;
            }
        }

        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (parentT != null) parentT.kids.Remove(this);
            parentT = p;
            if (p != null) p.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Host.ActivityChanged(go, was);
        }

        public void DetachChildren()
        {
            foreach (Transform child in kids.ToArray())
            {
                child.SetParent(null, true);
            }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.kids.FirstOrDefault(k => k.go.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // anchoredPosition is just localPosition here, and anchorMin and anchorMax are never
            // read; Unity measures it from the anchors' reference point, so the two agree only
            // when the anchors sit on the parent's pivot.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// The rect is always centred, as this stub has no pivot; Unity offsets it by the pivot,
        /// which defaults to the centre.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // Sets sizeDelta outright; Unity does this only when the anchors on that axis
            // coincide, and otherwise subtracts the stretched part of the parent's size.
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;

        internal bool Ready()
        {
            if (owner.destroyed || !owner.go.activeInHierarchy) done = true;
            if (done || frame >= Host.frameCount) return false;
            if (wait is WaitForSeconds) return Time.time >= until;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            return true;
        }

        internal void Step()
        {
            frame = Host.frameCount;
            while (!done)
            {
                IEnumerator e = stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                wait = e.Current;
                if (wait is IEnumerator)
                {
                    stack.Push((IEnumerator)wait);
                    continue;
                }
                if (wait is WaitForSeconds) until = Time.time + ((WaitForSeconds)wait).seconds;
                return;
            }
        }
    }

    /// <summary>The host's side of the engine: scenes, resources, the frame loop and the reset between tests.</summary>
    public static class Host
    {
        internal class TypeInfo
        {
            internal MethodInfo awake, start, update, fixedUpdate, onGUI, onDestroy;
            internal bool updates;
            internal FieldInfo[] refs;
        }

        internal class Timer
        {
            internal Component target;
            internal string method;
            internal float due;
        }

        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        static readonly Func<object, object> memberwiseClone = (Func<object, object>)Delegate.CreateDelegate(typeof(Func<object, object>), typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance));
        static readonly Dictionary<Type, TypeInfo> types = new Dictionary<Type, TypeInfo>();
        static readonly Dictionary<Type, FieldInfo[]> plainRefs = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal static Dictionary<string, HashSet<GameObject>> names = new Dictionary<string, HashSet<GameObject>>();
        internal static List<MonoBehaviour> updaters = new List<MonoBehaviour>();
        internal static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Timer> invokes = new List<Timer>();
        internal static List<Timer> animationEvents = new List<Timer>();
        internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static HashSet<Transform> dirtyParents = new HashSet<Transform>();
        static int pendingScene = -1;
        static bool pendingAdditive, anyDestroyed;
        static int nextOrder;

        public static int frameCount { get; private set; }

        static Host()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        }

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            scenes[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

        public static void LoadScene(int buildIndex)
        {
            if (Known(buildIndex, null)) Load(buildIndex, false);
        }

        internal static void RequestScene(int buildIndex, string name, bool additive)
        {
            if (name != null)
            {
                buildIndex = scenes.Where(s => s.Value.Key == name || name.EndsWith("/" + s.Value.Key) || s.Value.Key.EndsWith("/" + name)).Select(s => s.Key).DefaultIfEmpty(-1).First();
            }
            if (Known(buildIndex, name))
            {
                pendingScene = buildIndex;
                pendingAdditive = additive;
            }
        }

        static bool Known(int buildIndex, string name)
        {
            if (scenes.ContainsKey(buildIndex)) return true;
            Debug.Log("Scene '" + (name ?? buildIndex.ToString()) + "' is not in the build");
            return false;
        }

        static void Load(int buildIndex, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject go in AllObjects().Where(g => g.rt.parentT == null && !g.keep).ToList())
                {
                    DestroyNow(go);
                }
                Compact();
            }
            scenes[buildIndex].Value();
        }

        static IEnumerable<GameObject> AllObjects() { return names.Values.SelectMany(s => s); }

        public static void Reset()
        {
            foreach (GameObject go in AllObjects())
            {
                go.destroyed = true;
                foreach (Component c in go.comps) c.destroyed = true;
            }
            names.Clear();
            updaters.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            animationEvents.Clear();
            destroyQueue.Clear();
            dirtyParents.Clear();
            resources.Clear();
            scenes.Clear();
            Camera.all.Clear();
            pendingScene = -1;
            frameCount = 0;
            Time.Reset();
            PlayerPrefs.Forget();
            Input.Reset();
            GUI.Reset();
            RemoteSettings.Reset();
            Handheld.vibrateCount = 0;
            VoodooSauce.Reset();
            DG.Tweening.DOTween.Clear();
            Lean.Localization.LeanLocalization.CurrentLanguage = null;
            Random.InitState(0);
        }

        public static void Quit() { PlayerPrefs.Save(); }

        public static void Frame(float deltaTime)
        {
            DestroyDue();
            frameCount++;
            Time.Advance(deltaTime);
            Input.Tick();

            List<MonoBehaviour> starting = pendingStart;
            pendingStart = new List<MonoBehaviour>();
            starting.Sort((a, b) => a.order.CompareTo(b.order));
            List<MonoBehaviour> waiting = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in starting)
            {
                if (mb.destroyed) continue;
                if (!mb.en || !mb.go.activeInHierarchy)
                {
                    waiting.Add(mb);
                    continue;
                }
                mb.started = true;
                if (mb.ti.start != null)
                {
                    IEnumerator routine = Call(mb, mb.ti.start) as IEnumerator;
                    if (routine != null) StartCoroutine(mb, routine, null);
                }
            }
            waiting.AddRange(pendingStart);
            pendingStart = waiting;

            // FixedUpdate runs exactly once per frame, before Update, with the frame's own
            // deltaTime; Unity runs it zero or more times per frame on its fixed timestep.
            RunUpdaters(ti => ti.fixedUpdate);
            RunUpdaters(ti => ti.update);
            // OnGUI is called once per frame here; Unity calls it once per GUI event, often
            // several times a frame.
            RunUpdaters(ti => ti.onGUI);

            int n = coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                if (coroutines[i].Ready()) coroutines[i].Step();
            }
            coroutines.RemoveAll(c => c.done);

            RunTimers(invokes, (t) => { MethodInfo m = Method(t.target.GetType(), t.method); if (m != null) Call(t.target, m); });
            DG.Tweening.DOTween.Step(Time.deltaTime);
            RunTimers(animationEvents, (t) =>
            {
                if (((Behaviour)t.target).en && t.target.go.activeInHierarchy) SendMessage(t.target.go, t.method);
            });

            DestroyDue();

            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                Load(index, pendingAdditive);
            }
        }

        /// <summary>Applies the due Destroy calls: at the end of a frame, and before a frame for those made between frames.</summary>
        static void DestroyDue()
        {
            List<KeyValuePair<Object, float>> due = destroyQueue.Where(d => d.Value <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.Value <= Time.time);
            foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
            Compact();
        }

        static void RunUpdaters(Func<TypeInfo, MethodInfo> pick)
        {
            int n = updaters.Count;
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour mb = updaters[i];
                MethodInfo m = pick(mb.ti);
                if (m != null && mb.started && !mb.destroyed && mb.en && mb.go.activeInHierarchy) Call(mb, m);
            }
        }

        static void RunTimers(List<Timer> timers, Action<Timer> fire)
        {
            List<Timer> due = timers.Where(t => t.due <= Time.time).ToList();
            timers.RemoveAll(t => t.due <= Time.time);
            foreach (Timer t in due)
            {
                if (!t.target.destroyed) fire(t);
            }
        }

        internal static object Call(object target, MethodInfo m, object[] args = null)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return null;
            }
        }

        internal static MethodInfo Method(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, All, null, Type.EmptyTypes, null);
                }
                methods[key] = m;
            }
            return m;
        }

        internal static void SendMessage(GameObject go, string method)
        {
            foreach (Component c in go.comps.ToArray())
            {
                MethodInfo m = c is MonoBehaviour ? Method(c.GetType(), method) : null;
                if (m != null && !c.destroyed) Call(c, m);
            }
        }

        internal static TypeInfo Info(Type type)
        {
            TypeInfo ti;
            if (types.TryGetValue(type, out ti)) return ti;
            ti = new TypeInfo();
            if (typeof(MonoBehaviour).IsAssignableFrom(type))
            {
                // Only these six messages are looked up, so OnEnable, OnDisable, LateUpdate and
                // the collision and trigger callbacks never run here, though Unity calls them.
                ti.awake = Method(type, "Awake");
                ti.start = Method(type, "Start");
                ti.update = Method(type, "Update");
                ti.fixedUpdate = Method(type, "FixedUpdate");
                ti.onGUI = Method(type, "OnGUI");
                ti.onDestroy = Method(type, "OnDestroy");
                ti.updates = ti.update != null || ti.fixedUpdate != null || ti.onGUI != null;
            }
            List<FieldInfo> refs = new List<FieldInfo>();
            for (Type t = type; t != typeof(Component); t = t.BaseType)
            {
                refs.AddRange(t.GetFields(All).Where(f => !Simple(f.FieldType)));
            }
            ti.refs = refs.ToArray();
            types[type] = ti;
            return ti;
        }

        internal static void Register(Component c, GameObject go)
        {
            c.go = go;
            c.order = ++nextOrder;
            c.ti = Info(c.GetType());
            c.destroyed = c.awoken = c.started = false;
            go.comps.Add(c);
            if (c is Transform) go.rt = (Transform)c;
            if (c.ti.updates) updaters.Add((MonoBehaviour)c);
            if (c is Camera) Camera.all.Add((Camera)c);
        }

        internal static void Index(GameObject go, bool add)
        {
            HashSet<GameObject> set;
            if (!names.TryGetValue(go.nameV, out set))
            {
                if (!add) return;
                names[go.nameV] = set = new HashSet<GameObject>();
            }
            if (add) set.Add(go); else set.Remove(go);
        }

        internal static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            if (mb.ti.start != null || mb.ti.updates) pendingStart.Add(mb);
            if (mb.ti.awake != null) Call(mb, mb.ti.awake);
        }

        internal static void ActivityChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            if (was && !now)
            {
                foreach (Coroutine c in coroutines)
                {
                    if (!c.owner.go.activeInHierarchy) c.done = true;
                }
            }
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.comps.ToArray())
            {
                if (go.activeInHierarchy) Awaken(c);
            }
            foreach (Transform child in go.rt.kids.ToArray())
            {
                if (child.go.self) Activate(child.go);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (comp is Transform) go = comp.go;
            if (go != null)
            {
                if (go.rt.parentT != null) dirtyParents.Add(go.rt.parentT);
                MarkDestroyed(go);
            }
            else if (comp != null)
            {
                comp.go.comps.Remove(comp);
                comp.destroyed = anyDestroyed = true;
                OnDestroy(comp);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            Index(go, false);
            go.destroyed = anyDestroyed = true;
            foreach (Component c in go.comps)
            {
                c.destroyed = true;
                OnDestroy(c);
            }
            foreach (Transform child in go.rt.kids.ToArray()) MarkDestroyed(child.go);
        }

        static void OnDestroy(Component c)
        {
            if (c.awoken && c.ti.onDestroy != null) Call(c, c.ti.onDestroy);
        }

        static void Compact()
        {
            if (!anyDestroyed) return;
            anyDestroyed = false;
            updaters.RemoveAll(mb => mb.destroyed);
            pendingStart.RemoveAll(mb => mb.destroyed);
            foreach (Transform p in dirtyParents) p.kids.RemoveAll(t => t.destroyed);
            dirtyParents.Clear();
        }

        internal static Object Instantiate(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).go;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> made = new List<Component>();
            GameObject clone = Copy(source, parent, map, made);
            foreach (Component c in made)
            {
                if (c is Transform) continue;
                foreach (FieldInfo f in c.ti.refs) f.SetValue(c, Remap(f.GetValue(c), map));
            }
            clone.name = source.name + "(Clone)";
            if (place)
            {
                clone.rt.position = position;
                clone.rt.rotation = rotation;
            }
            else if (parent == null)
            {
                clone.rt.position = source.rt.position;
            }
            if (clone.activeInHierarchy) Activate(clone);
            return (Object)map[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> made)
        {
            GameObject go = new GameObject(source);
            map[source] = go;
            foreach (Component c in source.comps)
            {
                // Every field is copied, private and [NonSerialized] ones included, and a
                // Dictionary field gets a new dictionary with the same entries. Unity's
                // Instantiate copies serialized fields only and leaves the rest at the values set
                // when the component is constructed.
                Component k = (Component)memberwiseClone(c);
                Transform t = k as Transform;
                if (t != null)
                {
                    t.kids = new List<Transform>();
                    t.parentT = parent;
                    if (parent != null) parent.kids.Add(t);
                }
                Register(k, go);
                map[c] = k;
                made.Add(k);
            }
            Index(go, true);
            foreach (Transform child in source.rt.kids) Copy(child.go, go.rt, map, made);
            return go;
        }

        static bool Simple(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Delegate).IsAssignableFrom(t) || (t.IsValueType && !Plain(t));
        }

        static bool Plain(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !t.IsPrimitive && !t.IsEnum
                && (t.Namespace == null || !(t.Namespace.StartsWith("System") || t.Namespace.StartsWith("UnityEngine")));
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object r;
            if (v is Object) return map.TryGetValue(v, out r) ? r : v;
            Type t = v.GetType();
            if (t.IsArray)
            {
                Array a = (Array)((Array)v).Clone();
                if (!Simple(t.GetElementType()))
                {
                    for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                }
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (Simple(t.GetGenericArguments()[0])) return Activator.CreateInstance(t, v);
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) list.Add(Remap(e, map));
                return list;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(HashSet<>)) return Activator.CreateInstance(t, v);
            if (v is IDictionary)
            {
                IDictionary d = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) d[e.Key] = e.Value;
                return d;
            }
            if (!Plain(t)) return v;
            if (map.TryGetValue(v, out r)) return r;
            object copy = t.IsValueType ? v : memberwiseClone(v);
            if (!t.IsValueType) map[v] = copy;
            FieldInfo[] refs;
            if (!plainRefs.TryGetValue(t, out refs))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType) list.AddRange(b.GetFields(All).Where(f => !Simple(f.FieldType)));
                plainRefs[t] = refs = list.ToArray();
            }
            foreach (FieldInfo f in refs) f.SetValue(copy, Remap(f.GetValue(copy), map));
            return copy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + method + "' couldn't be started: routine is null");
                return null;
            }
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine not started: '" + owner.name + "' is inactive");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, root = routine, method = method };
            c.stack.Push(routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == owner && match(c)) c.done = true;
            }
        }
    }

    public static class Time
    {
        static double timeV, unscaledTimeV;
        public static float time { get { return (float)timeV; } }
        public static float unscaledTime { get { return (float)unscaledTimeV; } }
        public static float deltaTime { get; private set; }
        public static float timeScale = 1f;
        public static int frameCount { get { return Host.frameCount; } }

        internal static void Advance(float dt)
        {
            unscaledTimeV += dt;
            deltaTime = dt * timeScale;
            timeV += deltaTime;
        }

        internal static void Reset()
        {
            timeV = unscaledTimeV = 0.0;
            deltaTime = 0f;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine(message); }
        /// <summary>
        /// Warnings and errors go to standard output just like plain logs, with no level or stack
        /// trace, unlike Unity's console.
        /// </summary>
        public static void LogError(object message) { Console.WriteLine(message); }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static float value { get { return rng.Next(16777217) / 16777216f; } }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static float Range(float min, float max) { return min + value * (max - min); }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }
        public static Vector2 up { get { return new Vector2(0f, 1f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public float sqrMagnitude { get { return x * x + y * y; } }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(float d, Vector2 a) { return a * d; }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

        public override bool Equals(object o) { return o is Vector2 && this == (Vector2)o; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    /// <summary>Keeps the Euler angles only: enough for what the scripts set and read.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity { get { return new Quaternion(); } }
        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
        public static Quaternion Euler(Vector3 euler) { return new Quaternion { eulerAngles = euler }; }
        public static Quaternion operator *(Quaternion a, Quaternion b) { return Euler(a.eulerAngles + b.eulerAngles); }
        public override string ToString() { return eulerAngles.ToString(); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white { get { return new Color(1f, 1f, 1f); } }

        public static bool operator ==(Color x, Color y) { return Math.Abs(x.r - y.r) < 1e-5f && Math.Abs(x.g - y.g) < 1e-5f && Math.Abs(x.b - y.b) < 1e-5f && Math.Abs(x.a - y.a) < 1e-5f; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object o) { return o is Color && this == (Color)o; }
        public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() << 2 ^ b.GetHashCode() >> 2 ^ a.GetHashCode() >> 1; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 0f);
            uint v;
            // Only #RRGGBB and #RRGGBBAA are read here; Unity also accepts the #RGB and #RGBA
            // shorthands and colour names such as red.
            if (htmlString == null || !htmlString.StartsWith("#") || (htmlString.Length != 7 && htmlString.Length != 9)
                || !uint.TryParse(htmlString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) return false;
            if (htmlString.Length == 7) v = (v << 8) | 0xFF;
            color = new Color((v >> 24) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    /// <summary>Art is blank here: a sprite is a named Object (new Sprite { name = "..." }).</summary>
    public class Sprite : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
    }

    public class MeshFilter : Component
    {
        Mesh meshV;
        public Mesh mesh { get { return meshV ?? (meshV = new Mesh()); } set { meshV = value; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        internal static List<Camera> all = new List<Camera>();
        /// <summary>
        /// A fixed 9:16 portrait aspect; Unity derives aspect from the screen or target size unless
        /// a script sets it.
        /// </summary>
        public float aspect = 9f / 16f;
        public float orthographicSize = 5f;

        public static Camera main { get { return all.FirstOrDefault(c => !c.destroyed && c.en && c.go.tag == "MainCamera" && c.go.activeInHierarchy); } }
    }

    /// <summary>Blank sound: AudioClip.Create gives one of lengthSamples / frequency seconds.</summary>
    public class AudioClip : Object
    {
        public float length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { nameV = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public float volume = 1f, pitch = 1f;
        bool playing;
        float startTime;

        /// <summary>
        /// Compares Time.time, which timeScale scales, with clip.length and ignores pitch. Unity's
        /// audio doesn't follow timeScale, and pitch changes how long a clip plays. With timeScale
        /// 0, a non-looping clip stays playing here forever.
        /// </summary>
        public bool isPlaying { get { return playing && clip != null && (loop || Time.time < startTime + clip.length); } }
        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() { playing = false; }
    }

    /// <summary>Keeps the parameters the scripts set; the host reads them (GetBool, IsTriggerSet, TriggerCount)
    /// and gives animation events with AddEvent.</summary>
    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        HashSet<string> triggers = new HashSet<string>();
        Dictionary<string, int> triggerCounts = new Dictionary<string, int>();
        List<KeyValuePair<string, KeyValuePair<float, string>>> events = new List<KeyValuePair<string, KeyValuePair<float, string>>>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public bool IsTriggerSet(string name) { return triggers.Contains(name); }
        public int TriggerCount(string name) { int n; return triggerCounts.TryGetValue(name, out n) ? n : 0; }

        public void SetTrigger(string name)
        {
            // A trigger stays set until ResetTrigger is called, because no state machine consumes
            // it the way Unity's Animator does when a transition uses it.
            triggers.Add(name);
            triggerCounts[name] = TriggerCount(name) + 1;
            foreach (KeyValuePair<string, KeyValuePair<float, string>> e in events)
            {
                if (e.Key == name) Host.animationEvents.Add(new Host.Timer { target = this, method = e.Value.Value, due = Time.time + e.Value.Key });
            }
        }

        public void AddEvent(string trigger, float delay, string method)
        {
            events.Add(new KeyValuePair<string, KeyValuePair<float, string>>(trigger, new KeyValuePair<float, string>(delay, method)));
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            // Only assets passed to Host.RegisterResource are found, by exact path; any other
            // path, or an asset of another type, gives null, as a missing asset does in Unity.
            return Host.resources.TryGetValue(path, out asset) ? asset as T : null;
        }
    }

    /// <summary>In memory, loaded lazily from and written by Save to PlayerPrefs.json under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (string[] e in JsonSerializer.Deserialize<List<string[]>>(File.ReadAllText(FilePath)))
                    {
                        values[e[1]] = e[0] == "i" ? int.Parse(e[2], CultureInfo.InvariantCulture) : e[0] == "f" ? float.Parse(e[2], CultureInfo.InvariantCulture) : (object)e[2];
                    }
                }
                return values;
            }
        }

        internal static void Forget() { values = null; }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            List<string[]> list = Values.Select(e => new[] { e.Value is int ? "i" : e.Value is float ? "f" : "s", e.Key, Convert.ToString(e.Value, CultureInfo.InvariantCulture) }).ToList();
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(list));
        }
    }

    /// <summary>
    /// Only nine languages, numbered with English as 0; Unity's SystemLanguage has many more, with
    /// English at 10, so an int cast of these values won't match Unity's.
    /// </summary>
    public enum SystemLanguage { English, French, Spanish, Italian, Portuguese, Russian, German, ChineseSimplified, Japanese }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// A fixed folder under the user's home that can be reassigned; Unity's is read-only and
        /// built from the company and product names.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Program");
        /// <summary>
        /// isEditor is always false and version is always "1.0" here; Unity reports whether it runs
        /// in the editor and the version set in the player settings.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static string version { get { return "1.0"; } }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANGUAGE");
                if (string.IsNullOrEmpty(lang)) lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                lang = lang.Length >= 2 ? lang.Substring(0, 2) : "";
                string[] codes = { "fr", "es", "it", "pt", "ru", "de", "zh", "ja" };
                // Takes the first two letters of LANGUAGE, or of LANG when LANGUAGE is empty:
                // LANG=de_DE.UTF-8 gives "de", index 5, plus 1, which is German. An unlisted code
                // such as "nl" gives -1 + 1, which is English, where Unity would report the real
                // language or Unknown.
                return (SystemLanguage)(Array.IndexOf(codes, lang) + 1);
            }
        }

        /// <summary>
        /// Only logs the URL; Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json with IncludeFields writes public fields and public properties but skips
        /// private [SerializeField] fields; Unity's JsonUtility writes public and [SerializeField]
        /// fields and never properties.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    public static class Handheld
    {
        public static int vibrateCount;

        /// <summary>
        /// Only counts and logs the call; nothing vibrates, unlike on a Unity device.
        /// </summary>
        public static void Vibrate()
        {
            vibrateCount++;
            Debug.Log("Handheld.Vibrate");
        }
    }

    /// <summary>The mouse as the host sets it between frames; the button edges are derived each frame.</summary>
    public static class Input
    {
        static bool pressed, previous, down, up, held;
        public static Vector3 mousePosition { get; private set; }

        public static void SetMouse(bool pressed, Vector3 position)
        {
            Input.pressed = pressed;
            mousePosition = position;
        }

        internal static void Tick()
        {
            down = pressed && !previous;
            up = !pressed && previous;
            held = previous = pressed;
        }

        internal static void Reset()
        {
            pressed = previous = down = up = held = false;
            mousePosition = Vector3.zero;
        }

        /// <summary>
        /// Only button 0 is simulated; any other button always reads false, where Unity also
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
    }

    /// <summary>GUI.Button answers true once for the label the host clicked.</summary>
    public static class GUI
    {
        static string clicked;

        public static void Click(string label) { clicked = label; }
        internal static void Reset() { clicked = null; }

        public static bool Button(Rect position, string text)
        {
            if (text != clicked) return false;
            clicked = null;
            return true;
        }
    }

    public static class RemoteSettings
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        public static event Action Updated;

        public static void Set(string key, object value)
        {
            values[key] = value;
            if (Updated != null) Updated();
        }

        internal static void Reset()
        {
            values.Clear();
            Updated = null;
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return HasKey(key) ? Convert.ToInt32(values[key], CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return HasKey(key) ? Convert.ToSingle(values[key], CultureInfo.InvariantCulture) : defaultValue; }
    }

    /// <summary>A device stand-in: objects are named after what returned them; getId answers an all-zero advertising id.</summary>
    public class AndroidJavaObject
    {
        protected string path;

        public AndroidJavaObject(string className, params object[] args) { path = className; }

        protected T Answer<T>(string member)
        {
            if (typeof(T) == typeof(string)) return (T)(object)(member == "getId" ? "00000000-0000-0000-0000-000000000000" : "");
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(path + "." + member);
            return default(T);
        }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public void Call(string methodName, params object[] args) { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
    }
}
