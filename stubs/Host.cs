// Stand-in for the Unity engine (player loop and platform): instead of the native player, the
// UnityHost class below runs frames when the start or a test asks (fixed steps with physics, Start,
// Update, coroutines, invokes, LateUpdate, UI layout, OnGUI). Time, Input (touches set by the host),
// Screen, Application, Debug (console lines "[log] ..."), PlayerPrefs (a JSON file in
// persistentDataPath), Resources (data files next to the program) and JsonUtility (System.Text.Json)
// are plain .NET code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine.Advertisements;

namespace UnityEngine
{
    // The only non-Unity class: what the start and the tests drive.
    public static class UnityHost
    {
        static string dataPath;
        public static string PersistentDataPath
        {
            get => dataPath ??= Path.Combine(Path.GetTempPath(), "unity-standin-data");
            set => dataPath = value;
        }
        public static void SetScreen(int width, int height, float dpi)
        {
            Screen.width = width; Screen.height = height; Screen.dpi = dpi;
            foreach (Canvas c in World.LiveComponents().OfType<Canvas>().ToList()) c.FitScreen();
        }
        public static void SetTouches(params Touch[] touches) { Input.current = touches ?? new Touch[0]; }
        public static bool PointerOverUI { get; set; }
        public static void RunFrame(float deltaTime) => World.RunFrame(deltaTime);
        public static void Reset() => World.Reset();
        public static void MarkAsPrefab(GameObject go) => World.MarkPrefab(go);
        public static IReadOnlyList<string> GuiLabels => GUI.lastLabels;
        public static event Action<LogType, string> LogMessage;
        internal static void RaiseLog(LogType t, string m) => LogMessage?.Invoke(t, m);
        public static List<KeyValuePair<string, IDictionary<string, object>>> AnalyticsEvents { get; } = new List<KeyValuePair<string, IDictionary<string, object>>>();
        public static bool AdReady { get; set; } = true;
        public static ShowResult AdResult { get; set; } = ShowResult.Finished;
        public static bool PurchasesPay { get; set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal double resumeAt;
        internal int lastFrame;
    }

    // The scene: every live object, the behaviours in creation order, invokes, coroutines, the frame loop.
    static class World
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        class InvokeEntry { public Object target; public string method; public double at; public float repeat; }
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static double fixedAccumulator;

        internal static void Register(GameObject g) => objects.Add(g);
        internal static void Register(Component c) => components.Add(c);
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed && !g.isPrefab);
        internal static IEnumerable<Component> LiveComponents() => components.Where(c => !c.destroyed && c.go != null && !c.go.destroyed && !c.go.isPrefab);
        internal static IEnumerable<Object> FindObjects(Type type) =>
            type == typeof(GameObject) ? LiveObjects().Where(g => g.activeInHierarchy) :
            LiveComponents().Where(c => type.IsInstanceOfType(c) && c.go.activeInHierarchy);

        internal static void MarkPrefab(GameObject go)
        {
            foreach (GameObject g in GameObject.Tree(go, true)) g.isPrefab = true;
            Life.RefreshTree(go);
        }

        /// <summary>
        /// Destruction happens at once here: OnDestroy runs, the destroyed flags are set and the
        /// object leaves its parent during the call. Unity's Destroy instead waits until after the
        /// current Update loop, so code later in the same frame still sees the object there, while
        /// here it is already gone.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject g:
                    g.destroying = true;
                    Life.RefreshTree(g);
                    foreach (GameObject x in GameObject.Tree(g, true).ToList())
                    {
                        foreach (Component c in x.components.ToList()) Kill(c);
                        x.destroyed = true;
                    }
                    g.tr.parentT?.children.Remove(g.tr);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead: " + t.name);
                    break;
                case Component c:
                    if (c is Behaviour b && b.enabled) b.enabled = false;
                    Kill(c);
                    c.go.components.Remove(c);
                    break;
                default:
                    if (obj is ScriptableObject) { Messages.Send(obj, "OnDisable"); Messages.Send(obj, "OnDestroy"); }
                    obj.destroyed = true;
                    break;
            }
        }

        static void Kill(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && mb.awoken) Messages.Send(mb, "OnDestroy");
            c.destroyed = true;
            if (c is MonoBehaviour m) StopCoroutines(m, x => true);
            if (c.lastActive) { c.lastActive = false; c.OnActiveChanged(false); }
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            if (Messages.Find(mb.GetType(), method) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called."); return; }
            invokes.Add(new InvokeEntry { target = mb, method = method, at = Time.timeAsDouble + Math.Max(0, time), repeat = repeat });
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.go == null || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)mb && which(c)) c.done = true;
        }

        // Runs the coroutine until its next yield; nested IEnumerators run inside it.
        static void Step(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            while (!co.done && co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
                co.wait = y;
                if (y is WaitForSeconds w) co.resumeAt = Time.timeAsDouble + w.seconds;
                return;
            }
            co.done = true;
        }

        // A coroutine resumes once per frame at most, after Update: null waits a frame, WaitForSeconds
        // waits for the scaled time, a Coroutine waits for that coroutine to end.
        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (co.lastFrame == Time.frameCount) continue;
                if (co.wait is WaitForSeconds && Time.timeAsDouble < co.resumeAt - 1e-5) continue;
                if (co.wait is Coroutine other && !other.done) continue;
                Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.OrderBy(x => x.at).ToList())
            {
                if (!invokes.Contains(e) || e.at > Time.timeAsDouble + 1e-5) continue;
                if (Object.IsNull(e.target)) { invokes.Remove(e); continue; }
                if (e.repeat > 0) e.at += e.repeat; else invokes.Remove(e);
                Messages.Send(e.target, e.method);
            }
        }

        static List<MonoBehaviour> Running() => components.OfType<MonoBehaviour>().Where(b => b.onEnabled && !b.destroyed).ToList();

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                var pending = components.OfType<MonoBehaviour>().Where(b => b.onEnabled && !b.started && !b.destroyed).ToList();
                if (pending.Count == 0) return;
                foreach (MonoBehaviour b in pending)
                {
                    if (b.started || !b.onEnabled || b.destroyed) continue;
                    b.started = true;
                    Messages.Send(b, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Running())
                if (b.onEnabled && b.started && !b.destroyed && Messages.Has(b, message)) Messages.Send(b, message);
        }

        internal static void RunFrame(float deltaTime)
        {
            double dt = deltaTime * Time.timeScale;
            Time.frameCount++;
            RunStarts();

            fixedAccumulator += dt;
            // Every fixed step that is due runs in this frame, with no limit. Unity caps the time
            // one frame can add at Time.maximumDeltaTime, so a very long deltaTime gives more
            // FixedUpdate calls and physics steps here than in Unity.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-7 && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Time.fixedTimeD += Time.fixedDeltaTime;
                try
                {
                    Broadcast("FixedUpdate");
                    Physics.Step(Time.fixedDeltaTime);
                }
                finally { Time.inFixedStep = false; }
            }

            Time.frameTimeD += dt;
            Time.frameDelta = (float)dt;
            RunStarts();
            Broadcast("Update");
            RunCoroutines();
            RunInvokes();
            Broadcast("LateUpdate");
            Layout.Run();
            GUI.BeginPass();
            Broadcast("OnGUI");
            GUI.EndPass();
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        internal static void Reset()
        {
            foreach (GameObject g in objects.Where(g => g.tr.parentT == null).Reverse().ToList()) Destroy(g);
            objects.Clear(); components.Clear(); coroutines.Clear(); invokes.Clear();
            fixedAccumulator = 0;
            Time.ResetClock();
            Physics.ResetState();
            PlayerPrefs.cache = null;
            Input.current = new Touch[0];
            UnityHost.PointerOverUI = false;
            GUI.lastLabels = new List<string>();
            UnityHost.AnalyticsEvents.Clear();
            UnityHost.AdReady = true;
            UnityHost.AdResult = ShowResult.Finished;
            UnityHost.PurchasesPay = false;
        }
    }

    public static class Time
    {
        internal static bool inFixedStep;
        internal static double frameTimeD, fixedTimeD;
        internal static float frameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        internal static double timeAsDouble => inFixedStep ? fixedTimeD : frameTimeD;
        public static int frameCount { get; internal set; }
        internal static void ResetClock()
        {
            frameTimeD = fixedTimeD = 0; frameDelta = 0;
            frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; inFixedStep = false;
        }
    }

    /// <summary>
    /// Stationary and Canceled are missing from this stub, while Ended keeps Unity's value of 3, so
    /// a touch that stops moving or is cancelled can't be represented.
    /// </summary>
    public enum TouchPhase { Began, Moved, Ended = 3 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] current = new Touch[0];
        public static Touch[] touches => (Touch[])current.Clone();
        public static int touchCount => current.Length;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1080 by 1920 at 300 dpi until the host calls SetScreen, unlike
        /// Unity, which reports the actual display.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static float dpi { get; internal set; } = 300;
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { string p = UnityHost.PersistentDataPath; Directory.CreateDirectory(p); return p; }
        }
    }

    /// <summary>
    /// Assert, which is 1 in Unity, is missing from this stub; the other members keep Unity's
    /// numbers.
    /// </summary>
    public enum LogType { Error, Warning = 2, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string message)
        {
            Console.Out.WriteLine("[log] " + (type == LogType.Log ? "" : type + ": ") + message);
            UnityHost.RaiseLog(type, message);
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.ToString());
    }

    // Kept in memory; Save() writes them to <persistentDataPath>/PlayerPrefs.json, read on first use.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, float> cache;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, float> Floats => cache ??= Read();
        static Dictionary<string, float> Read()
        {
            if (!File.Exists(FilePath)) return new Dictionary<string, float>();
            return JsonSerializer.Deserialize<Dictionary<string, float>>(File.ReadAllText(FilePath));
        }
        /// <summary>
        /// This stub stores only floats: the int and string variants, HasKey and the delete calls
        /// of Unity's PlayerPrefs are absent.
        /// </summary>
        public static void SetFloat(string key, float value) => Floats[key] = value;
        public static float GetFloat(string key, float defaultValue = 0f) => Floats.TryGetValue(key, out float v) ? v : defaultValue;
        /// <summary>
        /// Values reach the file only when Save is called; Unity also writes them when the
        /// application quits, so unsaved prefs persist there but are lost here.
        /// </summary>
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Floats));
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text ?? ""; }
        public string text => content;
    }

    // Only text assets exist: <program folder>/Resources/<path>.json (the data files shipped with the
    // main code). Any other asset type loads as null.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T : null;
        }
    }

    // Unity's JSON rules over System.Text.Json: public and [SerializeField] fields only (no
    // properties), enums as numbers, references to engine objects are not read (left null).
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } },
            Converters = { new ObjectRefConverter() },
        };

        static void UnityFields(System.Text.Json.Serialization.Metadata.JsonTypeInfo ti)
        {
            if (ti.Kind != System.Text.Json.Serialization.Metadata.JsonTypeInfoKind.Object) return;
            for (int i = ti.Properties.Count - 1; i >= 0; i--)
            {
                var m = ti.Properties[i].AttributeProvider as MemberInfo;
                if (m is PropertyInfo || (m is FieldInfo f && (f.IsInitOnly || f.IsNotSerialized))) ti.Properties.RemoveAt(i);
            }
            for (Type t = ti.Type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(SerializeField)) || ti.Properties.Any(p => p.Name == f.Name)) continue;
                    var p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = o => f.GetValue(o);
                    p.Set = (o, v) => f.SetValue(o, v);
                    ti.Properties.Add(p);
                }
        }

        class ObjectRefConverter : JsonConverterFactory
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override JsonConverter CreateConverter(Type t, JsonSerializerOptions o) =>
                (JsonConverter)Activator.CreateInstance(typeof(Ref<>).MakeGenericType(t));
            class Ref<T> : JsonConverter<T> where T : Object
            {
                public override T Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) { r.Skip(); return null; }
                public override void Write(Utf8JsonWriter w, T v, JsonSerializerOptions o) => w.WriteNullValue();
            }
        }

        // Fields named in the JSON are replaced; the others keep their values.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            FieldInfo[] fields = Serial.Fields(objectToOverwrite.GetType());
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
            {
                FieldInfo f = fields.FirstOrDefault(x => x.Name == p.Name && x.DeclaringType.Assembly != typeof(Object).Assembly);
                if (f != null) f.SetValue(objectToOverwrite, p.Value.Deserialize(f.FieldType, options));
            }
        }
    }
}
