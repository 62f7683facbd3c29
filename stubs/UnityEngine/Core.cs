// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, the message loop, Time and Debug.
// Not Unity; only the members this game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string m_Name = "";

        internal Object()
        {
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value;

        static bool IsNull(Object o) => (object)o == null || o.destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn)
            {
                return xn && yn;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return destroyed;
            }
            return other is Object o && this == o;
        }

        public override int GetHashCode() => id;

        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Engine.destroys.Add((obj, Engine.curTime + t));
            }
        }

        // The game destroys game objects and a joint.
        internal static void DestroyNow(Object o)
        {
            if (o is GameObject g)
            {
                g.DestroyTree();
            }
            else if (o is Component c && !c.destroyed)
            {
                // A Transform passed here is removed like any other component, whereas Unity
                // refuses to destroy a Transform and logs an error.
                c.gameObject.components.Remove(c);
                c.MarkDestroyed();
            }
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only a GameObject or a Component can be copied here. Any other Object, such as a
            // ScriptableObject, fails on a null reference, while Unity clones it.
            GameObject src = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Cloner.CloneTree(src, null, map);
            clone.name = src.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c)
                {
                    Cloner.CopyFields(c, (Component)pair.Value, map);
                }
            }
            // Awake runs at once for an active clone, but OnEnable is never sent, unlike Unity,
            // which calls both before Instantiate returns.
            if (!Engine.building && clone.activeSelf)
            {
                Engine.AwakeTree(clone);
            }
            return (T)map[original];
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject g in Engine.objects)
            {
                if (!g.IsLive)
                {
                    continue;
                }
                foreach (Component c in g.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject g in Engine.objects)
            {
                if (!g.IsLive)
                {
                    continue;
                }
                foreach (Component c in g.components)
                {
                    if (c is T t)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        Transform m_Transform;
        bool m_ActiveSelf = true;
        internal bool template;
        internal bool persistent;

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            components.Add(m_Transform);
            Engine.objects.Add(this);
        }

        public Transform transform => m_Transform;
        /// <summary>
        /// Any int is stored, unlike Unity, which accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted, unlike Unity, which throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => m_ActiveSelf;

        internal bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.gameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // Active in the hierarchy and part of the scene (not a prefab template), not destroyed.
        internal bool IsLive => !destroyed && activeInHierarchy && !m_Transform.root.gameObject.template;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || destroyed)
            {
                return;
            }
            m_ActiveSelf = value;
            // Activating only awakes scripts that are not yet awake, and deactivating only stops
            // coroutines. Unity also sends OnEnable and OnDisable, which this stub never sends.
            if (value)
            {
                if (!Engine.building && IsLive)
                {
                    Engine.AwakeTree(this);
                }
            }
            else
            {
                Engine.StopInactiveRoutines();
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type) => Attach(type, true);

        internal Component Attach(Type type, bool awake)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (m_Transform.GetType() == type)
                {
                    return m_Transform;
                }
                var nt = (Transform)Activator.CreateInstance(type, true);
                nt.m_GameObject = this;
                nt.TakeOver(m_Transform);
                m_Transform.destroyed = true;
                m_Transform = nt;
                components[0] = nt;
                return nt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            components.Add(c);
            c.OnAttach();
            if (c is MonoBehaviour b)
            {
                Engine.Register(b);
                if (awake && !Engine.building && IsLive)
                {
                    Engine.Awake(b);
                }
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (activeInHierarchy || includeInactive)
            {
                CollectInChildren(this, list, includeInactive);
            }
            return list.ToArray();
        }

        static void CollectInChildren<T>(GameObject g, List<T> list, bool includeInactive)
        {
            if (!g.m_ActiveSelf && !includeInactive)
            {
                return;
            }
            foreach (Component c in g.components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            foreach (Transform child in g.m_Transform.children)
            {
                CollectInChildren(child.gameObject, list, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default;
        }

        /// <summary>
        /// Compares the full name only. A slash-separated path is not walked as in Unity's Find, so
        /// it matches only an object whose name holds that exact text.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.objects)
            {
                if (g.name == name && g.IsLive)
                {
                    return g;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined just gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject g in Engine.objects)
            {
                if (g.tag == tag && g.IsLive)
                {
                    list.Add(g);
                }
            }
            return list.ToArray();
        }

        internal void DestroyTree()
        {
            if (destroyed)
            {
                return;
            }
            foreach (Transform child in m_Transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            for (int i = components.Count - 1; i >= 0; i--)
            {
                components[i].MarkDestroyed();
            }
            m_Transform.SetParentRaw(null);
            Engine.objects.Remove(this);
            destroyed = true;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        internal Component()
        {
        }

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        internal override string GetName() => m_GameObject.name;
        internal override void SetName(string value) => m_GameObject.name = value;

        public bool CompareTag(string tag) => m_GameObject.tag == tag;
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

        // Called once the component is on its object (physics registers colliders and bodies here).
        internal virtual void OnAttach()
        {
        }

        internal virtual void MarkDestroyed()
        {
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        internal Behaviour()
        {
        }

        public bool enabled
        {
            get { return m_Enabled; }
            // Only stores the flag. Unity would also send OnEnable or OnDisable.
            set { m_Enabled = value; }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject.IsLive;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        ScriptType m_Script;

        protected MonoBehaviour()
        {
        }

        internal ScriptType script => m_Script ?? (m_Script = ScriptType.Of(GetType()));

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        // A script that was awake hears OnDestroy as it goes.
        internal override void MarkDestroyed()
        {
            if (awoken)
            {
                Engine.Send(this, Msg.OnDestroy);
            }
            base.MarkDestroyed();
            Engine.Unregister(this);
        }
    }

    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        public static float time => (float)Engine.curTime;
        public static float deltaTime => Engine.deltaTime;
        /// <summary>
        /// Fixed at 0.02, Unity's default, and read-only here, whereas Unity lets the timestep be
        /// set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// Counts from when the Time class is initialized, not from application start as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();

        /// <summary>
        /// Lines go only to the engine's in-memory list, which LogLines returns, not to a console
        /// or player log as in Unity.
        /// </summary>
        public static void Log(object message) => Engine.AddLog(Text(message));
        internal static void LogWarning(object message) => Engine.AddLog("Warning: " + Text(message));
        public static void LogError(object message) => Engine.AddLog("Error: " + Text(message));
    }

    internal enum Msg
    {
        /// <summary>
        /// These are the only messages this stub delivers. Others that Unity sends, such as
        /// OnEnable, OnDisable, LateUpdate or OnTriggerStay, never reach a script.
        /// </summary>
        Awake, Start, Update, FixedUpdate, OnGUI, OnAnimatorIK, OnTriggerEnter, OnTriggerExit, OnCollisionEnter, OnCollisionStay, OnDestroy
    }

    // Per script type: the message methods and named (Invoke) methods, compiled once.
    internal sealed class ScriptType
    {
        static readonly Dictionary<Type, ScriptType> cache = new Dictionary<Type, ScriptType>();
        static readonly Type[] argTypes =
        {
            null, null, null, null, null, typeof(int), typeof(Collider), typeof(Collider), typeof(Collision), typeof(Collision), null
        };

        readonly Type type;
        internal readonly Action<MonoBehaviour, object>[] messages;
        readonly Dictionary<string, Action<MonoBehaviour, object>> named = new Dictionary<string, Action<MonoBehaviour, object>>();

        ScriptType(Type type)
        {
            this.type = type;
            messages = new Action<MonoBehaviour, object>[argTypes.Length];
            for (int i = 0; i < argTypes.Length; i++)
            {
                messages[i] = Find(((Msg)i).ToString(), argTypes[i]);
            }
        }

        internal static ScriptType Of(Type t)
        {
            if (!cache.TryGetValue(t, out ScriptType s))
            {
                s = new ScriptType(t);
                cache[t] = s;
            }
            return s;
        }

        internal Action<MonoBehaviour, object> Named(string name)
        {
            if (!named.TryGetValue(name, out var f))
            {
                f = Find(name, null);
                named[name] = f;
            }
            return f;
        }

        Action<MonoBehaviour, object> Find(string name, Type argType)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo best = null;
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && argType != null && ps[0].ParameterType.IsAssignableFrom(argType))
                    {
                        best = m;
                        break;
                    }
                    if (ps.Length == 0)
                    {
                        best = m;
                    }
                }
                if (best != null)
                {
                    return Compile(best);
                }
            }
            return null;
        }

        static Action<MonoBehaviour, object> Compile(MethodInfo m)
        {
            ParameterExpression self = Expression.Parameter(typeof(MonoBehaviour), "self");
            ParameterExpression arg = Expression.Parameter(typeof(object), "arg");
            ParameterInfo[] ps = m.GetParameters();
            Expression[] args = ps.Length == 1 ? new Expression[] { Expression.Convert(arg, ps[0].ParameterType) } : Array.Empty<Expression>();
            Expression call = Expression.Call(Expression.Convert(self, m.DeclaringType), m, args);
            return Expression.Lambda<Action<MonoBehaviour, object>>(call, self, arg).Compile();
        }
    }

    // Instantiate: copies a GameObject hierarchy and the serialized fields of its components.
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> plans = new Dictionary<Type, FieldInfo[]>();

        internal static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name);
            dst.tag = src.tag;
            dst.layer = src.layer;
            if (!src.activeSelf)
            {
                dst.SetActive(false);
            }
            map[src] = dst;
            dst.transform.SetParentRaw(parent);
            dst.transform.CopyLocal(src.transform);
            foreach (Component c in src.components)
            {
                map[c] = dst.Attach(c.GetType(), false);
            }
            foreach (Transform child in src.transform.children.ToArray())
            {
                CloneTree(child.gameObject, dst.transform, map);
            }
            return dst;
        }

        internal static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb)
            {
                ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            }
            foreach (FieldInfo f in PlanFor(src.GetType()))
            {
                object v = f.GetValue(src);
                if (v is Array a)
                {
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        na.SetValue(Remap(a.GetValue(i), map), i);
                    }
                    v = na;
                }
                f.SetValue(dst, Remap(v, map));
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            return v is Object o && map.TryGetValue(o, out Object m) ? m : v;
        }

        // Engine types keep their own fresh instances of other helpers (events, dictionaries).
        static FieldInfo[] PlanFor(Type type)
        {
            if (plans.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly)
                    {
                        continue;
                    }
                    if (!engineType && (f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)))
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    // Fields of List<T> or of custom serializable class types are not copied, so a
                    // clone keeps whatever its own initializers give. Unity copies those fields
                    // too.
                    if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || ft.IsArray && ft.GetArrayRank() == 1)
                    {
                        list.Add(f);
                    }
                }
            }
            FieldInfo[] result = list.ToArray();
            plans[type] = result;
            return result;
        }
    }

    internal static class Engine
    {
        const double Eps = 1e-6;

        sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string name;
            internal Action<MonoBehaviour, object> call;
            internal double due;
            internal float rate;
            internal long seq;
            internal bool removed;
        }

        internal sealed class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator it;
            internal int readyFrame;
            internal double waitUntil;
            internal bool done;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static MonoBehaviour[] snapshot = Array.Empty<MonoBehaviour>();
        static bool snapshotDirty;
        internal static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<string> log = new List<string>();
        static long invokeSeq;

        internal static double time;
        internal static double fixedTime;
        internal static double curTime;
        internal static float deltaTime;
        internal static int frameCount;
        internal static bool building;

        internal static void AddLog(string line)
        {
            lock (log)
            {
                log.Add(line);
            }
        }

        internal static IReadOnlyList<string> LogLines()
        {
            lock (log)
            {
                return log.ToArray();
            }
        }

        internal static void Register(MonoBehaviour b)
        {
            behaviours.Add(b);
            snapshotDirty = true;
        }

        internal static void Unregister(MonoBehaviour b)
        {
            behaviours.Remove(b);
            snapshotDirty = true;
        }

        static MonoBehaviour[] Snapshot()
        {
            if (snapshotDirty)
            {
                snapshot = behaviours.ToArray();
                snapshotDirty = false;
            }
            return snapshot;
        }

        internal static bool Runs(MonoBehaviour b) => !b.destroyed && b.m_Enabled && b.m_GameObject.IsLive;

        internal static void Send(MonoBehaviour b, Msg msg, object arg = null)
        {
            Action<MonoBehaviour, object> f = b.script.messages[(int)msg];
            if (f == null)
            {
                return;
            }
            try
            {
                f(b, arg);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
            }
        }

        // Physics and trigger messages go to the enabled scripts of one object.
        internal static void SendToObject(GameObject g, Msg msg, object arg)
        {
            if (!g.IsLive)
            {
                return;
            }
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour b && Runs(b))
                {
                    Send(b, msg, arg);
                }
            }
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken)
            {
                return;
            }
            b.awoken = true;
            Send(b, Msg.Awake);
        }

        // Awake for the not yet awoken scripts of an active subtree.
        internal static void AwakeTree(GameObject g)
        {
            if (g.destroyed || !g.activeSelf)
            {
                return;
            }
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.destroyed && g.activeInHierarchy)
                {
                    Awake(b);
                }
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                AwakeTree(child.gameObject);
            }
        }

        internal static void AwakeScene()
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (g.transform.parent == null && g.IsLive)
                {
                    AwakeTree(g);
                }
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in Snapshot())
                {
                    if (!b.started && b.awoken && Runs(b))
                    {
                        b.started = true;
                        any = true;
                        Send(b, Msg.Start);
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        static void SendAll(Msg msg, object arg = null)
        {
            foreach (MonoBehaviour b in Snapshot())
            {
                if (b.script.messages[(int)msg] != null && b.started && Runs(b))
                {
                    Send(b, msg, arg);
                }
            }
        }

        static void SendAnimatorIK()
        {
            foreach (MonoBehaviour b in Snapshot())
            {
                if (b.script.messages[(int)Msg.OnAnimatorIK] != null && b.started && Runs(b))
                {
                    Animator a = b.m_GameObject.GetComponent<Animator>();
                    if (a != null && a.enabled)
                    {
                        // Always layer index 0, once per frame, unlike Unity, which calls this for
                        // each layer that has IK pass enabled.
                        Send(b, Msg.OnAnimatorIK, 0);
                    }
                }
            }
        }

        internal static void Step()
        {
            Host.inFrame = true;
            try
            {
                frameCount++;
                time += Host.frameTime;
                curTime = time;
                deltaTime = Host.frameTime;
                RunStarts();
                float fdt = Time.fixedDeltaTime;
                while (fixedTime + fdt <= time + Eps)
                {
                    fixedTime += fdt;
                    curTime = fixedTime;
                    deltaTime = fdt;
                    SendAll(Msg.FixedUpdate);
                    Physics.Step(fdt);
                    RunStarts();
                }
                curTime = time;
                deltaTime = Host.frameTime;
                RunStarts();
                SendAll(Msg.Update);
                SendAnimatorIK();
                RunInvokes();
                RunRoutines();
                GUI.BeginFrame();
                SendAll(Msg.OnGUI);
                RunDestroys();
            }
            finally
            {
                Host.inFrame = false;
            }
            try
            {
                Host.RunPendingLoad();
            }
            finally
            {
                Input.EndFrame();
            }
        }

        static void RunDestroys()
        {
            var due = new List<Object>();
            destroys.RemoveAll(d =>
            {
                if (d.due <= time + Eps)
                {
                    due.Add(d.obj);
                    return true;
                }
                return false;
            });
            foreach (Object o in due)
            {
                Object.DestroyNow(o);
            }
        }

        internal static void AddInvoke(MonoBehaviour b, string name, float delay, float rate)
        {
            Action<MonoBehaviour, object> call = string.IsNullOrEmpty(name) ? null : b.script.Named(name);
            if (call == null)
            {
                Debug.LogWarning("Invoke: " + b.GetType().Name + " has no method '" + name + "' to call.");
                return;
            }
            if (b.destroyed)
            {
                return;
            }
            invokes.Add(new InvokeEntry { owner = b, name = name, call = call, due = curTime + delay, rate = rate, seq = invokeSeq++ });
        }

        internal static void CancelInvoke(MonoBehaviour b, string name)
        {
            foreach (InvokeEntry e in invokes)
            {
                if (ReferenceEquals(e.owner, b) && e.name == name)
                {
                    e.removed = true;
                }
            }
            invokes.RemoveAll(e => e.removed);
        }

        static void RunInvokes()
        {
            var due = new List<InvokeEntry>();
            foreach (InvokeEntry e in invokes)
            {
                if (e.due <= time + Eps)
                {
                    due.Add(e);
                }
            }
            due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.seq.CompareTo(b.seq));
            foreach (InvokeEntry e in due)
            {
                if (e.removed)
                {
                    continue;
                }
                if (e.owner.destroyed)
                {
                    e.removed = true;
                    continue;
                }
                if (e.rate > 0f)
                {
                    e.due += e.rate;
                }
                else
                {
                    e.removed = true;
                }
                try
                {
                    e.call(e.owner, null);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.ToString());
                }
            }
            invokes.RemoveAll(e => e.removed || e.owner.destroyed);
        }

        internal static void StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            if (b.destroyed)
            {
                return;
            }
            if (!b.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine ignored: game object '" + b.name + "' is not active.");
                return;
            }
            var r = new Routine { owner = b, it = routine };
            routines.Add(r);
            Advance(r);
        }

        static void Advance(Routine r)
        {
            bool more;
            try
            {
                more = r.it.MoveNext();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                more = false;
            }
            if (!more)
            {
                r.done = true;
                return;
            }
            r.readyFrame = frameCount + 1;
            // Any yielded value other than WaitForSeconds waits just one frame. A yielded
            // IEnumerator or another coroutine is not run or waited on, unlike in Unity.
            r.waitUntil = r.it.Current is WaitForSeconds w ? curTime + w.m_Seconds : 0;
        }

        static void RunRoutines()
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.done)
                {
                    continue;
                }
                if (r.owner.destroyed || !r.owner.m_GameObject.activeInHierarchy)
                {
                    r.done = true;
                    continue;
                }
                if (frameCount < r.readyFrame || curTime + Eps < r.waitUntil)
                {
                    continue;
                }
                Advance(r);
            }
            routines.RemoveAll(r => r.done);
        }

        // Coroutines stop when their object is deactivated.
        internal static void StopInactiveRoutines()
        {
            foreach (Routine r in routines)
            {
                if (r.owner.destroyed || !r.owner.m_GameObject.activeInHierarchy)
                {
                    r.done = true;
                }
            }
        }

        internal static void Reset()
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (g.transform.parent == null)
                {
                    g.DestroyTree();
                }
            }
            objects.Clear();
            behaviours.Clear();
            snapshotDirty = true;
            destroys.Clear();
            invokes.Clear();
            routines.Clear();
            lock (log)
            {
                log.Clear();
            }
            time = fixedTime = curTime = 0;
            deltaTime = 0f;
            frameCount = 0;
            building = false;
        }
    }
}
