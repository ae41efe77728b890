// Stand-in for the Unity engine (objects): Object with Unity-style null, GameObject, Component,
// Behaviour, MonoBehaviour, Transform/RectTransform and ScriptableObject, held in plain C# lists
// instead of the native scene. Messages (Awake, OnEnable, Update, ...) are found by reflection,
// private ones included; Instantiate copies serialized fields by reflection, re-pointing references
// into the copied tree, as Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { MenuName = menuName; } public string MenuName { get; } }

    public class Object
    {
        static int lastId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] readonly int id = System.Threading.Interlocked.Increment(ref lastId);
        [NonSerialized] string objName = "";

        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;

        internal static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => World.Destroy(obj);
        // The stand-in's one scene is never unloaded, so every object already outlives it.
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Instantiate(original, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => World.FindObjects(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => World.FindObjects(typeof(T)).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform tr;
        [NonSerialized] internal bool activeFlag = true, isPrefab, destroying;
        [NonSerialized] string tagValue = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            tr = new Transform { go = this };
            components.Add(tr);
            World.Register(this);
        }

        public Transform transform => tr;
        /// <summary>
        /// Any string is accepted as a tag here, and null gives Untagged; Unity throws when the tag
        /// is not defined in its tag manager.
        /// </summary>
        public string tag { get => tagValue; set => tagValue = value ?? "Untagged"; }
        /// <summary>
        /// Any int is kept as the layer here; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => !isPrefab && ActiveChain;
        // Active ignoring the prefab flag: used by searches, which work the same on prefab assets.
        internal bool ActiveChain => activeFlag && !destroyed && !destroying && (tr.parentT == null || tr.parentT.go.ActiveChain);

        public void SetActive(bool value)
        {
            if (activeFlag == value || destroyed) return;
            activeFlag = value;
            Life.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            // Asking for a Transform here returns the existing one. Unity refuses a second
            // Transform and returns null.
            if (type == typeof(Transform)) return tr;
            if (typeof(RectTransform).IsAssignableFrom(type)) return tr as RectTransform ?? ReplaceTransform();
            // RequireComponent on the added type is not honoured here, so no required components
            // are added with it; Unity adds them first.
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Serial.FillNulls(c, 0);
            World.Register(c);
            c.OnAdded();
            Life.Refresh(c);
            return c;
        }

        RectTransform ReplaceTransform()
        {
            var old = tr;
            var rt = new RectTransform { go = this, localPos = old.localPos, localRot = old.localRot, localScl = old.localScl, parentT = old.parentT };
            rt.children.AddRange(old.children);
            foreach (Transform c in rt.children) c.parentT = rt;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            components[0] = rt;
            tr = rt;
            old.destroyed = true;
            return rt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in components) if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (GameObject g in Tree(this, includeInactive))
            {
                Component c = g.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            Tree(this, includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();

        // Depth first, the object itself first; inactive objects (and their children) are skipped unless asked.
        internal static IEnumerable<GameObject> Tree(GameObject root, bool includeInactive)
        {
            if (root.destroyed || (!includeInactive && !root.ActiveChain)) yield break;
            yield return root;
            foreach (Transform c in root.tr.children.ToArray())
                foreach (GameObject g in Tree(c.go, includeInactive)) yield return g;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool lastActive;

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public Component GetComponent(string type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>()
        {
            // Components on inactive parents are found here too; Unity's GetComponentInParent
            // without includeInactive skips inactive objects.
            for (Transform t = transform; t != null; t = t.parent)
                if (t.GetComponent<T>() != null) return t.GetComponent<T>();
            return default;
        }

        // Engine hooks (no reflection): after AddComponent/copy, and when active-in-hierarchy changes.
        internal virtual void OnAdded() { }
        internal virtual void OnActiveChanged(bool active) { }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; if (go != null) Life.Refresh(this); }
        }
        public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnabled, started;

        public void InvokeRepeating(string methodName, float time, float repeatRate) => World.AddInvoke(this, methodName, time, repeatRate);

        public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Serial.FillNulls(so, 0);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }
    }

    public class Transform : Component
    {
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get => parentT; set => SetParent(value); }
        // Keeps the world pose, as Unity's SetParent(p) does.
        public void SetParent(Transform p)
        {
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            position = wp; rotation = wr;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            localScl = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
            if (p != null && p.go.isPrefab) World.MarkPrefab(go);
            Life.RefreshTree(go);
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value.Normalized(); }
        public Vector3 localScale { get => localScl; set => localScl = value; }

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.localToWorldMatrix.MultiplyPoint3x4(localPos);
            set => localPos = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRot : (parentT.rotation * localRot).Normalized();
            set => localRot = (parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value).Normalized();
        }
        /// <summary>
        /// This multiplies scales axis by axis and ignores the parent's rotation. Unity derives
        /// lossyScale from the world matrix, so the two differ under a rotated parent whose scale
        /// is not uniform.
        /// </summary>
        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(localPos, localRot, localScl);
                return parentT == null ? m : parentT.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        // Euler angles applied in local space.
        public void Rotate(Vector3 eulers) => localRotation = localRot * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    // UI rectangle. Plain model: anchors are not resolved; anchoredPosition is the pivot's position in
    // the parent (the local x/y), and the rectangle is sizeDelta around the pivot.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPos.x, localPos.y);
            set => localPos = new Vector3(value.x, value.y, localPos.z);
        }
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        // Bottom-left, top-left, top-right, bottom-right, as Unity orders them.
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            Matrix4x4 m = localToWorldMatrix;
            corners[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0)); corners[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0));
            corners[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0)); corners[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0));
        }
    }

    // Unity's message names, looked up once per type (private methods and base classes included).
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out MethodInfo m)) return m;
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
                         .OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
                cache[(type, name)] = m;
                return m;
            }
        }

        internal static bool Has(object target, string name) => Find(target.GetType(), name) != null;

        // Exceptions are logged, as Unity logs them, and the loop goes on.
        internal static object Send(object target, string name, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                object r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && target is MonoBehaviour mb && name == "Start") mb.StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
                return null;
            }
        }
    }

    // Awake / OnEnable / OnDisable bookkeeping: each call reconciles a behaviour with its object's state.
    static class Life
    {
        internal static void RefreshTree(GameObject root)
        {
            foreach (GameObject g in GameObject.Tree(root, true).ToList())
                foreach (Component c in g.components.ToList()) Refresh(c);
        }

        internal static void Refresh(Component c)
        {
            if (c.destroyed || c.go == null) return;
            bool active = c.go.activeInHierarchy;
            if (c is MonoBehaviour b)
            {
                if (active && !b.awoken) { b.awoken = true; Messages.Send(b, "Awake"); }
                bool want = !b.destroyed && b.go.activeInHierarchy && b.enabled;
                if (want && !b.onEnabled) { b.onEnabled = true; Messages.Send(b, "OnEnable"); }
                else if (!want && b.onEnabled) { b.onEnabled = false; Messages.Send(b, "OnDisable"); }
                if (!b.go.activeInHierarchy) World.StopCoroutines(b, x => true);
            }
            else if (active != c.lastActive)
            {
                c.lastActive = active;
                c.OnActiveChanged(active);
            }
        }
    }

    // Unity serialization rules, used by Instantiate (copy) and AddComponent (fill nulls).
    static class Serial
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Engine classes copy all their state but [NonSerialized]; game classes copy public and
        // [SerializeField] fields of serializable types.
        internal static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] f)) return f;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (fi.IsNotSerialized || fi.IsLiteral) continue;
                        if (t.Assembly == engine) { list.Add(fi); continue; }
                        if (fi.IsInitOnly || !(fi.IsPublic || fi.IsDefined(typeof(SerializeField)))) continue;
                        if (IsSerializableType(fi.FieldType, true)) list.Add(fi);
                    }
                return fieldCache[type] = list.ToArray();
            }
        }

        static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (allowCollection && t.IsArray && t.GetArrayRank() == 1) return IsSerializableType(t.GetElementType(), false);
            if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], false);
            if (t.Assembly == engine) return !typeof(Delegate).IsAssignableFrom(t);
            if (t.IsAbstract || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t) || t.Namespace == "System" || (t.Namespace ?? "").StartsWith("System.")) return false;
            return t.IsSerializable;
        }

        static bool IsDataClass(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
            && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && !typeof(Delegate).IsAssignableFrom(t) && IsSerializableType(t, false);

        internal static object New(Type t)
        {
            ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // As after a scene load: null strings, arrays, lists and [Serializable] classes become empty ones.
        internal static void FillNulls(object target, int depth)
        {
            // Filling stops below seven nested levels here, while Unity's serializer goes down to
            // ten.
            if (depth > 6) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == engine) continue;
                Type t = f.FieldType;
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                    else if (IsDataClass(t) && !t.IsAbstract) v = New(t);
                    else continue;
                    f.SetValue(target, v);
                }
                if (IsDataClass(t)) FillNulls(v, depth + 1);
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case Delegate d: return Repoint(d, map);
                case Array a:
                    {
                        var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) r.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                        return r;
                    }
            }
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) r.Add(CloneValue(e, map, depth));
                return r;
            }
            // Past depth eight the copy shares the original data object here; Unity's serializer
            // copies nested data down to its limit of ten levels.
            if (depth < 8 && (t.IsSerializable || t.Assembly == engine) && IsDataClass(t))
            {
                object r = New(t);
                CopyFields(v, r, map, depth + 1);
                return r;
            }
            return v;
        }

        static Delegate Repoint(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate p = part;
                if (part.Target is Object o && map.TryGetValue(o, out Object copy))
                    p = Delegate.CreateDelegate(part.GetType(), copy, part.Method);
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }

    static class Cloner
    {
        internal static T Instantiate<T>(T original, bool setPose, Vector3 pos, Quaternion rot) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return (T)CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(srcGo, map);
            copy.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component sc && !(sc is Transform)) Serial.CopyFields(sc, pair.Value, map, 0);
                else if (pair.Key is Transform st) CopyTransform(st, (Transform)pair.Value);
            }
            if (setPose) { copy.tr.position = pos; copy.tr.rotation = rot; }
            foreach (Object o in map.Values) { if (o is Component c) c.OnAdded(); }
            Life.RefreshTree(copy);
            return (T)(original is GameObject ? copy : map[original]);
        }

        static void CopyTransform(Transform s, Transform d)
        {
            d.localPos = s.localPos; d.localRot = s.localRot; d.localScl = s.localScl;
            if (s is RectTransform sr && d is RectTransform dr)
            {
                dr.sizeDelta = sr.sizeDelta; dr.pivot = sr.pivot;
            }
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { activeFlag = src.activeFlag, layer = src.layer, tag = src.tag };
            if (src.tr is RectTransform) go.AddComponent<RectTransform>();
            map[src] = go;
            map[src.tr] = go.tr;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = go;
                go.components.Add(nc);
                World.Register(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.tr.children)
            {
                if (child.go.destroyed) continue;
                GameObject cc = CopyTree(child.go, map);
                cc.tr.parentT = go.tr;
                go.tr.children.Add(cc.tr);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Serial.New(original.GetType());
            Serial.CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
            if (original is Material om && copy is Material cm) cm.CopyPropertiesFrom(om);
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // The game's scripts import this namespace but use nothing from it; Scene keeps it in the assembly.
    public struct Scene
    {
    }
}
