// Stand-in for Unity's UnityEngine API (Unity cannot run here): objects, components, hierarchy, Instantiate, assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal string objName = "";
        internal bool destroyed;
        internal Object cloneRef; // set on an original while Instantiate copies its hierarchy

        public string name
        {
            get { return this is Component c ? c.go.objName : objName; }
            set { if (this is Component c) c.go.objName = value; else objName = value; }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        /// <summary>
        /// This is plain reference equality, so a destroyed object's Equals(null) is false, unlike
        /// Unity, whose Equals treats a destroyed object as equal to null just as == does.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        /// <summary>
        /// This takes effect at once, so the object already compares equal to null on the next
        /// line, unlike Unity, where Destroy is delayed until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject g) DestroyTree(g, true);
            else if (obj is Transform) Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
            else if (obj is Component c) { c.go.components.Remove(c); KillComponent(c); }
            else obj.destroyed = true;
        }
        public static void DestroyImmediate(Object obj) { Destroy(obj); }

        static void DestroyTree(GameObject g, bool detach)
        {
            Transform t = g.transform;
            if (detach && t.parentT != null) t.parentT.RemoveChild(t);
            g.destroyed = true;
            EngineLoop.objects.Died();
            foreach (Transform child in t.children) DestroyTree(child.go, false);
            foreach (Component c in g.components) KillComponent(c);
        }
        static void KillComponent(Component c) { c.destroyed = true; c.OnDetach(); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            if (g != null) g.transform.root.go.keep = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject g in EngineLoop.objects.items)
            {
                if (!g.activeInHierarchy) continue;
                if (g is T tg) found.Add(tg);
                foreach (Component c in g.components) if (c is T tc) found.Add(tc);
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original) { return Clone(original, false, default, default); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, false, default, default); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, true, position, rotation); }

        static Object Clone(Object original, bool posed, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                // A shallow copy, so the clone's list and array fields share their contents with
                // the original, unlike Unity, which copies serialized data into the clone.
                Object copy = original.ShallowCopy();
                copy.cloneRef = null;
                copy.objName = original.objName + "(Clone)";
                return copy;
            }
            List<GameObject> srcs = new List<GameObject>();
            Collect(src, srcs);
            GameObject[] news = new GameObject[srcs.Count];
            List<Component> copies = new List<Component>();
            Object result;
            try
            {
                for (int i = 0; i < srcs.Count; i++)
                {
                    GameObject s = srcs[i];
                    GameObject g = new GameObject(s);
                    news[i] = g;
                    s.cloneRef = g;
                    foreach (Component sc in s.components)
                    {
                        // MemberwiseClone copies every field, private and unserialized ones
                        // included, unlike Unity, which copies only serialized fields and leaves
                        // the rest of the clone at its field initializers.
                        Component c = (Component)sc.ShallowCopy();
                        c.ResetCopy(g);
                        sc.cloneRef = c;
                        g.components.Add(c);
                        if (c is Transform t) g.tr = t; else copies.Add(c);
                    }
                    if (i > 0)
                    {
                        Transform p = (Transform)s.tr.parentT.cloneRef;
                        g.tr.parentT = p;
                        p.children.Add(g.tr);
                    }
                }
                foreach (Component c in copies) CopyPlan.For(c.GetType()).Apply(c);
                result = original.cloneRef;
            }
            finally
            {
                foreach (GameObject s in srcs)
                {
                    s.cloneRef = null;
                    foreach (Component sc in s.components) sc.cloneRef = null;
                }
            }
            GameObject root = news[0];
            root.objName = src.objName + "(Clone)";
            root.tr.localPosition = posed ? position : src.tr.position;
            if (posed) root.tr.rotation = rotation;
            foreach (GameObject g in news)
            {
                EngineLoop.objects.Add(g);
                foreach (Component c in g.components) c.OnAttach();
            }
            foreach (GameObject g in news)
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components) if (c is MonoBehaviour mb) EngineLoop.RequestAwake(mb);
            }
            return result;
        }

        static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (Transform child in g.tr.children) Collect(child.go, into);
        }
    }

    // Per component type: the fields Instantiate must point at the copies (cached).
    sealed class CopyPlan
    {
        static readonly Dictionary<Type, CopyPlan> cache = new Dictionary<Type, CopyPlan>();
        readonly List<FieldInfo> refs = new List<FieldInfo>(), arrays = new List<FieldInfo>(), lists = new List<FieldInfo>(), events = new List<FieldInfo>();

        internal static CopyPlan For(Type type)
        {
            if (cache.TryGetValue(type, out CopyPlan plan)) return plan;
            plan = new CopyPlan();
            for (Type k = type; k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component); k = k.BaseType)
            {
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (typeof(Object).IsAssignableFrom(ft)) plan.refs.Add(f);
                    else if (typeof(UnityEvent).IsAssignableFrom(ft)) plan.events.Add(f);
                    else if (ft.IsArray) plan.arrays.Add(f);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) plan.lists.Add(f);
                }
            }
            cache[type] = plan;
            return plan;
        }

        static object Map(object o) { return o is Object u && !ReferenceEquals(u.cloneRef, null) ? u.cloneRef : o; }

        internal void Apply(Component c)
        {
            foreach (FieldInfo f in refs)
            {
                if (f.GetValue(c) is Object v && !ReferenceEquals(v.cloneRef, null)) f.SetValue(c, v.cloneRef);
            }
            foreach (FieldInfo f in arrays)
            {
                if (!(f.GetValue(c) is Array a)) continue;
                Array n = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < n.Length; i++) n.SetValue(Map(n.GetValue(i)), i);
                f.SetValue(c, n);
            }
            foreach (FieldInfo f in lists)
            {
                if (!(f.GetValue(c) is IList l)) continue;
                IList n = (IList)Activator.CreateInstance(l.GetType());
                foreach (object item in l) n.Add(Map(item));
                f.SetValue(c, n);
            }
            foreach (FieldInfo f in events)
            {
                if (f.GetValue(c) is UnityEvent e) f.SetValue(c, e.CopyForClone());
            }
        }
    }

    // A list in creation order; destroyed entries are skipped by readers and swept out now and then.
    sealed class LiveList<T> where T : Object
    {
        internal readonly List<T> items = new List<T>();
        int dead;
        internal void Add(T t) { items.Add(t); }
        internal void Died()
        {
            if (++dead > 256 && dead > items.Count / 2) { items.RemoveAll(x => x.destroyed); dead = 0; }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>(4);
        internal Transform tr;
        internal bool active = true, isAsset, keep;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            objName = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            this.components.Add(tr);
            EngineLoop.objects.Add(this);
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(GameObject source) // a bare copy for Instantiate: no components, not registered
        {
            objName = source.objName;
            layer = source.layer;
            tag = source.tag;
            active = source.active;
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                for (GameObject g = this; ; g = g.tr.parentT.go)
                {
                    if (!g.active || g.destroyed || g.isAsset) return false;
                    if (g.tr.parentT == null) return true;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value && activeInHierarchy) EngineLoop.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(MonoBehaviour))
            {
                Debug.LogError("AddComponent: MonoBehaviour itself cannot be added; add a class derived from it.");
                return null;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            c.OnAttach();
            if (c is MonoBehaviour mb && activeInHierarchy) EngineLoop.RequestAwake(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }
        internal Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return activeInHierarchy ? FindBelow<T>(this) : default(T);
        }
        static T FindBelow<T>(GameObject g)
        {
            foreach (Component c in g.components) if (c is T t) return t;
            foreach (Transform child in g.tr.children)
            {
                if (!child.go.active) continue;
                T found = FindBelow<T>(child.go);
                if (found != null) return found;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in EngineLoop.objects.items)
                if (g.objName == name && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.tr; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }

        internal virtual void OnAttach() { }
        internal virtual void OnDetach() { }
        internal virtual void ResetCopy(GameObject owner)
        {
            go = owner;
            destroyed = false;
            cloneRef = null;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }
        public Quaternion rotation
        {
            // This is built from the local angles alone, so a parent's rotation is not added,
            // unlike Unity, where rotation is the world rotation.
            get { return Quaternion.Euler(localEulerAngles); }
            set { localEulerAngles = value.eulerAngles; }
        }
        public Vector3 position
        {
            // This adds only the parent's position and ignores the parent's rotation and scale,
            // which Unity applies to the local position.
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }
        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            Vector3 world = position;
            if (parentT != null) parentT.RemoveChild(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            // Only the world position is kept here, while Unity with worldPositionStays also keeps
            // the world rotation and scale.
            if (worldPositionStays) position = world;
            bool asset = p != null && p.go.isAsset;
            if (go.isAsset != asset) Resources.MarkTree(go, asset);
            if (go.activeInHierarchy) EngineLoop.AwakeTree(go);
        }

        internal void RemoveChild(Transform child)
        {
            for (int i = children.Count - 1; i >= 0; i--)
                if (ReferenceEquals(children[i], child)) { children.RemoveAt(i); break; }
            child.parentT = null;
        }

        internal override void ResetCopy(GameObject owner)
        {
            base.ResetCopy(owner);
            parentT = null;
            children = new List<Transform>(children.Count);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // Host-facing: flags go and everything under it (now or later) as a prefab asset, not a scene object.
        public static GameObject MakeAsset(GameObject go)
        {
            MarkTree(go, true);
            return go;
        }
        internal static void MarkTree(GameObject g, bool asset)
        {
            g.isAsset = asset;
            foreach (Transform child in g.tr.children) MarkTree(child.go, asset);
        }

        // Host-facing: what Resources.Load(path) returns.
        public static void Register(string path, Object asset) { assets[path] = asset; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!assets.TryGetValue(path, out Object a) || a == null) return null;
            if (systemTypeInstance.IsInstanceOfType(a)) return a;
            if (a is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance)) return g.GetComponent(systemTypeInstance);
            return null;
        }
    }
}
