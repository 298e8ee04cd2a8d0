// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform and RectTransform, with the engine's null rule, hierarchy, activation and life-cycle messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId = 1;
        internal int id = nextId++;
        internal bool destroyed;
        string ownName = "";

        public HideFlags hideFlags;

        public string name
        {
            get { return this is Component c && !(c.gameObject is null) ? c.gameObject.name : ownName; }
            set { if (this is Component c && !(c.gameObject is null)) c.gameObject.name = value; else ownName = value; }
        }


        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            if (t > 0f) Loop.After(t, () => Destroy(obj));
            else Loop.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Loop.DestroyNow(obj); }

        /// <summary>
        /// DontDestroyOnLoad does nothing in this stub, whereas in Unity it moves the object's root
        /// into a scene that survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in GameObject.all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T t) list.Add(t);
                foreach (var c in go.components) if (c is T tc && !(c is Behaviour b && !b.enabled)) list.Add(tc);
            }
            return list.ToArray();
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            var clone = (T)Cloner.Clone(original, parent, true);
            var tr = clone is GameObject g ? g.transform : (clone as Component)?.transform;
            if (tr != null) { tr.position = position; tr.rotation = rotation; }
            return clone;
        }

        internal Object ShallowCopy() { var o = (Object)MemberwiseClone(); o.id = nextId++; o.destroyed = false; return o; }

        internal virtual void OnEngineDestroy() { destroyed = true; }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            all.Add(this);
            // Every object here gets a RectTransform, so casting any transform to RectTransform
            // succeeds, whereas in Unity only UI objects have one and the others get a plain
            // Transform.
            transform = new RectTransform();
            Attach(transform);
            foreach (var t in types) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = Snapshot();
            active = value;
            LifeCycle.Changed(before);
        }

        // activeInHierarchy of every object under this one, taken before a change
        internal List<KeyValuePair<GameObject, bool>> Snapshot()
        {
            var l = new List<KeyValuePair<GameObject, bool>>();
            foreach (var g in transform.Subtree()) l.Add(new KeyValuePair<GameObject, bool>(g, g.activeInHierarchy));
            return l;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { r.m_Type0, r.m_Type1 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) LifeCycle.Awaken(c);
            return c;
        }

        internal void AddCloned(Component c) { Attach(c); }
        internal void Remove(Component c) { components.Remove(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            foreach (var g in transform.Subtree())
                if (includeInactive || g.activeInHierarchy) list.AddRange(g.GetComponents<T>());
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            // This walk also looks at inactive parents, whereas Unity's GetComponentInParent,
            // without includeInactive, returns only components on active objects.
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && LifeCycle.Call(mb, methodName, value)) found = true;
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var g in all.ToArray())
                    if (g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy)
                    {
                        var t = g.transform.Find(string.Join("/", parts.Skip(1)));
                        if (parts.Length == 1) return g;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// A tag that is not defined simply matches nothing here and gives null, whereas Unity
        /// throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }

        internal override void OnEngineDestroy() { base.OnEngineDestroy(); all.Remove(this); }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum Space { World = 0, Self = 1 }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) { return gameObject.tag == t; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject != null && gameObject.activeInHierarchy && this is MonoBehaviour mb && LifeCycle.IsAwake(mb))
                {
                    if (value) LifeCycle.Enable(mb); else LifeCycle.Call(mb, "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled { get { return !destroyed && isEnabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string methodName, float time) { Loop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Loop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Loop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Loop.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Loop.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Loop.IsInvoking(this, methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Loop.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = LifeCycle.Find(GetType(), methodName);
            // A name with no matching method leaves m null and throws NullReferenceException here,
            // whereas Unity logs that the coroutine couldn't be started.
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
        }

        public void StopCoroutine(Coroutine routine) { Loop.StopCoroutine(this, routine, null); }
        public void StopCoroutine(IEnumerator routine) { Loop.StopCoroutine(this, null, routine); }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform root { get { return parentT == null ? this : parentT.root; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 position
        {
            // This world position only scales and offsets by each parent and ignores the parents'
            // rotations, whereas Unity's position applies them too.
            get { return parentT == null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition); }
            set { localPosition = parentT == null ? value : Vector3.Unscale(value - parentT.position, parentT.lossyScale); }
        }

        public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }
        /// <summary>
        /// rotation is just localRotation, so parents' rotations are ignored, whereas in Unity it
        /// is the world rotation.
        /// </summary>
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
        public Vector3 eulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            var before = gameObject.Snapshot();
            var world = position;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            // Only the world position is kept, whereas Unity's worldPositionStays also keeps the
            // world rotation and scale.
            if (worldPositionStays) position = world;
            LifeCycle.Changed(before);
        }

        internal void DetachQuiet()
        {
            if (parentT != null) parentT.children.Remove(this);
            parentT = null;
        }

        public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Max(0, Math.Min(index, parentT.children.Count)), this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return gameObject;
            foreach (var c in children.ToArray())
                foreach (var g in c.Subtree()) yield return g;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>
        /// This is simply localPosition's x and y, whereas Unity measures anchoredPosition from the
        /// anchor reference point; the two match only when that point sits at the parent's pivot,
        /// as with the default centred anchors.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

        /// <summary>
        /// The size here is always sizeDelta, and offsetMin, offsetMax and
        /// SetSizeWithCurrentAnchors follow the same rule, whereas in Unity, when anchorMin and
        /// anchorMax differ, the size also includes the span of the parent between the anchors.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y); else sizeDelta = new Vector2(sizeDelta.x, size);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect; var p = position;
            // These corners leave out rotation and scale, whereas Unity's GetWorldCorners applies
            // the whole transform.
            corners[0] = p + new Vector3(r.xMin, r.yMin); corners[1] = p + new Vector3(r.xMin, r.yMax);
            corners[2] = p + new Vector3(r.xMax, r.yMax); corners[3] = p + new Vector3(r.xMax, r.yMin);
        }
    }

    // Life-cycle messages (Awake, OnEnable, Start, OnDisable, OnDestroy ...) found by name, as the engine does.
    internal static class LifeCycle
    {
        static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo Find(Type t, string name)
        {
            string key = t.FullName + ":" + name;
            if (cache.TryGetValue(key, out var m)) return m;
            for (var x = t; x != null && x != typeof(MonoBehaviour); x = x.BaseType)
            {
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(mi => mi.Name == name && mi.GetParameters().Length <= 1).OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
                if (m != null) break;
            }
            cache[key] = m;
            return m;
        }

        internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name) != null; }

        internal static bool Call(MonoBehaviour mb, string name, object arg = null)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && mb.isActiveAndEnabled) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return true;
        }

        internal static bool IsAwake(MonoBehaviour mb) { return mb.awoken; }

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Loop.Register(mb);
            Call(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
            // Like the engine, each behaviour hears OnApplicationPause(false) as it starts.
            if (!mb.destroyed && Has(mb, "OnApplicationPause")) Call(mb, "OnApplicationPause", false);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            Call(mb, "OnEnable");
            if (!mb.started) Loop.ScheduleStart(mb);
        }

        // Sends Awake/OnEnable/OnDisable to the objects whose activeInHierarchy changed.
        internal static void Changed(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (var kv in before)
            {
                var g = kv.Key;
                if (g.destroyed) continue;
                bool now = g.activeInHierarchy;
                if (now == kv.Value) continue;
                foreach (var c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (now)
                    {
                        if (!mb.awoken) Awaken(mb);
                        else if (mb.enabled) Enable(mb);
                    }
                    else if (mb.awoken && mb.enabled)
                    {
                        Call(mb, "OnDisable");
                        Loop.StopCoroutine(mb, null, null);
                    }
                }
            }
        }
    }

    // Instantiate: clones a GameObject with its children and components, pointing references inside the clone
    // at the clone.
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var srcGo = original is GameObject g0 ? g0 : ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            var cloneRoot = CloneTree(srcGo, map);
            cloneRoot.name = srcGo.name + "(Clone)";
            foreach (var kv in map.ToArray())
                if (kv.Value is Component c && !(c is Transform)) Remap(c, map);
            var tr = cloneRoot.transform;
            if (parent != null) tr.SetParent(parent, worldPositionStays);
            foreach (var kv in cloneRoot.Snapshot())
                if (kv.Value) foreach (var c in kv.Key.components.ToArray()) LifeCycle.Awaken(c);
            return original is GameObject ? (Object)cloneRoot : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name);
            dst.tag = src.tag;
            dst.layer = src.layer;
            if (!src.activeSelf) typeof(GameObject).GetField("active", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dst, false);
            map[src] = dst;
            var st = (RectTransform)src.transform; var dt = (RectTransform)dst.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            dt.anchorMin = st.anchorMin; dt.anchorMax = st.anchorMax; dt.pivot = st.pivot; dt.sizeDelta = st.sizeDelta;
            map[st] = dt;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)c.ShallowCopy();
                if (copy is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
                dst.AddCloned(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children.ToArray())
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parent = dt;
            }
            return dst;
        }

        static void Remap(object obj, Dictionary<object, object> map)
        {
            for (var t = obj.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "<gameObject>k__BackingField") continue;
                    var v = f.GetValue(obj);
                    var nv = RemapValue(v, map, f.FieldType);
                    if (!ReferenceEquals(v, nv)) f.SetValue(obj, nv);
                }
        }

        static object RemapValue(object v, Dictionary<object, object> map, Type declared)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            // Arrays of value types, and below them lists of value types or of strings, are
            // returned unchanged, so the clone shares the same instance with the original, whereas
            // Unity's Instantiate gives the clone its own copy.
            if (v is Array a && !(a.GetType().GetElementType().IsValueType))
            {
                var na = (Array)a.Clone();
                for (int i = 0; i < na.Length; i++) na.SetValue(RemapValue(na.GetValue(i), map, null), i);
                return na;
            }
            if (v is IList l && v.GetType().IsGenericType && !v.GetType().GetGenericArguments()[0].IsValueType && v.GetType().GetGenericArguments()[0] != typeof(string))
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) nl.Add(RemapValue(x, map, null));
                return nl;
            }
            if (v is Delegate d) return RemapDelegate(d, map);
            if (v is Events.UnityEventBase ev) return ev.CloneRemapped(x => RemapDelegate(x, map));
            return v;
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                var p = part;
                if (p.Target != null && map.TryGetValue(p.Target, out var nt)) p = Delegate.CreateDelegate(p.GetType(), nt, p.Method);
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
