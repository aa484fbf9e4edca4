// The host's reusable part, for the console program and for tests in-process: starts the server stand-in (or takes a
// server URL), points the client's placeholder host names at it (UnityEngine.WebHostMap), sets the engine stand-in's
// data folder, registers the scenes, loads the first one and runs the frame loop; reports each scene load, screen and
// dialog as it changes; finds what is shown (top dialog, current screen) and taps its public methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host
{
    public sealed class GameHost : IDisposable
    {
        /// <summary>The placeholder host names the client's code uses (SettingHelper, AppData.GameSetting, GameDefine,
        /// InfoWSResultService, the invite links).</summary>
        public static readonly string[] PlaceholderHosts = { "*.game.example", "game.example", "noti.example", "invite.example", "game-site.example" };

        public GameServer.Server Server { get; private set; }
        public string ServerUrl { get; private set; }
        public string DataDir { get; private set; }
        /// <summary>Where the host's own lines go (default: the console).</summary>
        public Action<string> Output { get; set; }
        /// <summary>The host's own lines so far (scene loads, screens, dialogs, taps).</summary>
        public List<string> Events { get; } = new List<string>();

        string _scene;
        string _screen;
        readonly Dictionary<int, string> _dialogs = new Dictionary<int, string>();
        int _activity;

        GameHost() { }

        /// <summary>Starts everything and loads START_GAME. dataDir null: a new folder under the temp folder;
        /// serverUrl null: the server stand-in is started on 127.0.0.1 on a free port.</summary>
        public static GameHost Start(string dataDir = null, string serverUrl = null, Action<string> output = null)
        {
            GameHost h = new GameHost();
            h.Output = output ?? Console.WriteLine;
            EngineLoop.Reset();
            h.DataDir = Path.GetFullPath(dataDir ?? Path.Combine(Path.GetTempPath(), "game-host", DateTime.Now.ToString("yyyyMMdd-HHmmss-fff")));
            Directory.CreateDirectory(h.DataDir);
            Application.DataFolder = h.DataDir;
            DeviceStorage(Application.persistentDataPath);
            if (string.IsNullOrEmpty(serverUrl))
            {
                h.Server = new GameServer.Server(null, Path.Combine(h.DataDir, "server-state.json"));
                h.Server.Start();
                serverUrl = h.Server.Url;
            }
            h.ServerUrl = serverUrl.TrimEnd('/');
            Uri u = new Uri(h.ServerUrl);
            string spec = string.Join(",", PlaceholderHosts.Select(p => p + "=" + u.Host + ":" + u.Port));
            Environment.SetEnvironmentVariable("GAME_HOST_MAP", spec);
            WebHostMap.Set(spec);
            h.Say("server " + h.ServerUrl + ", data " + h.DataDir);
            Application.logMessageReceived += h.OnLog;
            Scenes.RegisterAll();
            SceneRegistry.LoadNow(RealSceneDefine.START_GAME);
            h.Poll();
            return h;
        }

        /// <summary>The game keeps its files in the device's fixed internal-storage path (PathHelper), not in the engine's
        /// persistentDataPath: on this machine that path is made a link to the data folder's own persistent folder, so
        /// each data folder keeps its own database and files.</summary>
        static void DeviceStorage(string persistent)
        {
            string device = "/data/user/0/" + Application.identifier + "/files";
            Directory.CreateDirectory(persistent);
            Directory.CreateDirectory(Path.GetDirectoryName(device));
            FileSystemInfo old = new DirectoryInfo(device);
            if (old.Exists || old.LinkTarget != null)
            {
                if (old.LinkTarget != null) File.Delete(device); else Directory.Delete(device, true);
            }
            Directory.CreateSymbolicLink(device, persistent);
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            _activity++;
            // The engine stand-in prints the message only; where a script's exception came from is worth a few lines.
            if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace) && Output != null)
                foreach (string l in stackTrace.Split('\n').Select(x => x.Trim()).Where(x => x.Length > 0 && !x.StartsWith("at System.")).Take(3)) Output("    " + l);
        }

        void Say(string line)
        {
            _activity++;
            Events.Add(line);
            if (Output != null) Output("[host] " + line);
        }

        // ------------------------------------------------------------------ frames
        /// <summary>Real time each frame waits after it: the game's worker threads (SQLite loads, ...) get time to
        /// finish while its coroutines poll for them, as they would at a device's frame rate.</summary>
        public int FrameDelayMilliseconds { get; set; } = 10;

        /// <summary>Runs one frame and reports what changed.</summary>
        public void Step()
        {
            EngineLoop.Step();
            Poll();
            if (FrameDelayMilliseconds > 0) System.Threading.Thread.Sleep(FrameDelayMilliseconds);
        }

        public void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }

        /// <summary>Runs frames until cond holds (checked before each frame); false when maxFrames ran out.</summary>
        public bool RunUntil(Func<GameHost, bool> cond, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond(this)) return true;
                Step();
            }
            return cond(this);
        }

        /// <summary>Runs frames until nothing happened (no log line, no web request, no scene/screen/dialog change) for
        /// quietFrames frames in a row, or maxFrames ran. Returns the frames run.</summary>
        public int RunUntilIdle(int quietFrames = 90, int maxFrames = 1800)
        {
            int quiet = 0, i = 0;
            for (; i < maxFrames && quiet < quietFrames; i++)
            {
                int before = _activity + WWW.RequestLog.Count;
                Step();
                quiet = _activity + WWW.RequestLog.Count == before ? quiet + 1 : 0;
            }
            return i;
        }

        /// <summary>Prints the scene, screen and dialogs that changed since the last call.</summary>
        public void Poll()
        {
            string scene = Application.loadedLevelName;
            if (scene != _scene) { _scene = scene; Say("scene " + scene); }
            SceneContext screen = CurrentScreen;
            string description = screen != null ? Describe(screen) : null;
            if (description != _screen)
            {
                _screen = description;
                if (description != null) Say("screen " + description);
            }
            List<DialogContext> open = OpenDialogs;
            foreach (int id in _dialogs.Keys.ToList())
                if (!open.Any(d => d.GetInstanceID() == id)) { Say("dialog closed " + _dialogs[id]); _dialogs.Remove(id); }
            foreach (DialogContext d in open)
                if (!_dialogs.ContainsKey(d.GetInstanceID())) { _dialogs[d.GetInstanceID()] = Describe(d); Say("dialog " + _dialogs[d.GetInstanceID()]); }
        }

        // ------------------------------------------------------------------ what is shown
        public string SceneName { get { return Application.loadedLevelName; } }

        /// <summary>The screen SceneManager shows (null outside My Page).</summary>
        public SceneContext CurrentScreen
        {
            get
            {
                SceneManager m = SceneManager.Instance;
                if (m == null || m.CurrentState == null) return null;
                SceneContext c = m.CurrentState.Context;
                return c != null ? c : null;
            }
        }

        public ContextEnum CurrentScreenEnum { get { SceneContext c = CurrentScreen; return c != null ? c.CurrentContextEnum : ContextEnum.NONE; } }

        /// <summary>The dialogs shown (active, not hidden), lowest first, in the order they are drawn.</summary>
        public List<DialogContext> OpenDialogs
        {
            get
            {
                return UnityEngine.Object.FindObjectsOfType<DialogContext>()
                    .Where(d => d != null && d.gameObject.activeInHierarchy && d.Status != BaseContext.ContextStatus.HIDE)
                    .OrderBy(d => DrawOrder(d.transform), Comparer<string>.Create(string.CompareOrdinal))
                    .ToList();
            }
        }

        public DialogContext TopDialog { get { return OpenDialogs.LastOrDefault(); } }

        /// <summary>What a tap reaches: the top dialog, else the current screen, else the loaded scene's canvas.</summary>
        public GameObject TapTarget
        {
            get
            {
                DialogContext d = TopDialog;
                if (d != null) return d.gameObject;
                SceneContext s = CurrentScreen;
                if (s != null) return s.gameObject;
                BaseRealScene r = UnityEngine.Object.FindObjectOfType<BaseRealScene>();
                return r != null ? r.gameObject : null;
            }
        }

        static string DrawOrder(Transform t)
        {
            string key = "";
            for (; t != null; t = t.parent) key = t.GetSiblingIndex().ToString("D6") + "/" + key;
            return key;
        }

        static string Describe(BaseContext c)
        {
            ContextEnum e = c is SceneContext sc ? sc.CurrentContextEnum : c is ModuleContext mc ? mc.CurrentContextEnum : ContextEnum.NONE;
            string prefab = SceneManager.Instance != null ? SceneManager.Instance.GetPrefabName(e) : null;
            if (string.IsNullOrEmpty(prefab)) prefab = c.gameObject.name.Replace("(Clone)", "");
            return e + " (" + string.Format(c is DialogContext ? GameDefine.DIALOG_PATH : GameDefine.PREFAB_PATH, prefab) + ")";
        }

        // ------------------------------------------------------------------ tap
        /// <summary>Calls a public method, as a button would, of the top dialog, else of the current screen, else of the
        /// loaded scene's objects; "PATH:METHOD" calls it on the object at PATH under that one (segments are child
        /// names, "name[n]" for the n-th of that name, or a child index; a name not found among the children is
        /// searched deeper). String arguments are converted to the parameter types; a returned IEnumerator is started
        /// as a coroutine. Returns the method's result.</summary>
        public object Tap(string pathAndMethod, params object[] args)
        {
            GameObject target = TapTarget;
            if (target == null) throw new InvalidOperationException("nothing is shown");
            string method = pathAndMethod;
            int colon = pathAndMethod.LastIndexOf(':');
            if (colon >= 0)
            {
                string path = pathAndMethod.Substring(0, colon);
                method = pathAndMethod.Substring(colon + 1);
                GameObject shown = target;
                // What is not under the shown dialog or screen (My Page's footer, a module beside the screen) is looked
                // up under the scene's other root objects.
                string first = path.Split('/')[0], rest = path.Substring(first.Length).TrimStart('/');
                ArgumentException notUnderShown = null;
                target = new[] { shown }.Concat(SceneRoots().Where(r => r != shown))
                    .Select(r =>
                    {
                        try { return r != shown && (r.name == first || r.name == first + "(Clone)") ? Resolve(r, rest) : Resolve(r, path); }
                        catch (ArgumentException e) { notUnderShown = notUnderShown ?? e; return null; }
                    })
                    .FirstOrDefault(g => g != null);
                if (target == null) throw notUnderShown;
            }
            GameObject holder = target;
            args = args.Select(a => a is string t && t.StartsWith("@") ? Member(holder, t.Substring(1)) : a).ToArray();
            foreach (GameObject g in Walk(target))
                foreach (MonoBehaviour c in g.GetComponents<MonoBehaviour>())
                {
                    if (c == null) continue;
                    foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                                 .Where(m => m.Name == method && !m.IsGenericMethodDefinition)
                                 .OrderBy(m => m.GetParameters().Length == args.Length ? 0 : 1))
                    {
                        object[] bound;
                        if (!TryBind(m.GetParameters(), args, out bound)) continue;
                        Say("tap " + c.GetType().Name + "." + method + "(" + string.Join(", ", bound.Select(Show)) + ") on " + g.name);
                        object r;
                        try { r = m.Invoke(c, bound); }
                        catch (TargetInvocationException e) when (e.InnerException != null)
                        {
                            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                            throw;
                        }
                        if (r is IEnumerator routine) c.StartCoroutine(routine);
                        return r;
                    }
                }
            throw new MissingMethodException("no public method " + method + " taking " + args.Length + " argument(s) on " + target.name + " or under it");
        }

        /// <summary>"@a[0].b" as an argument: what a list row or a view holds and passes on its tap, read from the public
        /// fields and properties of the target's components (a[0]: the first item of list a).</summary>
        static object Member(GameObject holder, string path)
        {
            foreach (MonoBehaviour c in holder.GetComponents<MonoBehaviour>())
            {
                object cur = c;
                foreach (string part in path.Split('.'))
                {
                    if (cur == null) break;
                    int bracket = part.IndexOf('[');
                    string name = bracket >= 0 ? part.Substring(0, bracket) : part;
                    Type t = cur.GetType();
                    MemberInfo m = (MemberInfo)t.GetProperty(name) ?? t.GetField(name);
                    cur = m is PropertyInfo p ? p.GetValue(cur) : m is FieldInfo f ? f.GetValue(cur) : null;
                    if (bracket >= 0 && cur is IEnumerable items) cur = items.Cast<object>().ElementAt(int.Parse(part.Substring(bracket + 1, part.Length - bracket - 2)));
                }
                if (cur != null) return cur;
            }
            throw new ArgumentException("no member " + path + " on " + holder.name);
        }

        static IEnumerable<GameObject> SceneRoots()
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.activeSelf).Select(t => t.gameObject);
        }

        /// <summary>The object and its active descendants, breadth first.</summary>
        static IEnumerable<GameObject> Walk(GameObject root)
        {
            Queue<GameObject> q = new Queue<GameObject>();
            q.Enqueue(root);
            while (q.Count > 0)
            {
                GameObject g = q.Dequeue();
                yield return g;
                foreach (Transform c in g.transform)
                    if (c.gameObject.activeSelf) q.Enqueue(c.gameObject);
            }
        }

        static GameObject Resolve(GameObject from, string path)
        {
            GameObject cur = from;
            foreach (string seg in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                GameObject next = null;
                int index;
                if (int.TryParse(seg, out index))
                {
                    if (index >= 0 && index < cur.transform.childCount) next = cur.transform.GetChild(index).gameObject;
                }
                else
                {
                    string name = seg;
                    int nth = 0, br = seg.IndexOf('[');
                    if (br > 0 && seg.EndsWith("]") && int.TryParse(seg.Substring(br + 1, seg.Length - br - 2), out nth)) name = seg.Substring(0, br);
                    Func<GameObject, bool> match = g => g.name == name || g.name == name + "(Clone)";
                    List<GameObject> children = cur.transform.Cast<Transform>().Select(t => t.gameObject).Where(match).ToList();
                    if (children.Count == 0) children = Walk(cur).Skip(1).Where(match).ToList();
                    if (nth < children.Count) next = children[nth];
                }
                if (next == null) throw new ArgumentException("no object '" + seg + "' under " + cur.name);
                cur = next;
            }
            return cur;
        }

        static bool TryBind(ParameterInfo[] ps, object[] args, out object[] bound)
        {
            bound = new object[ps.Length];
            bool hasParams = ps.Length > 0 && ps[ps.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
            int fixedCount = hasParams ? ps.Length - 1 : ps.Length;
            if (!hasParams && args.Length > ps.Length) return false;
            for (int i = 0; i < fixedCount; i++)
            {
                if (i < args.Length) { if (!TryConvert(args[i], ps[i].ParameterType, out bound[i])) return false; }
                else if (ps[i].HasDefaultValue) bound[i] = ps[i].DefaultValue;
                else return false;
            }
            if (hasParams)
            {
                Type et = ps[ps.Length - 1].ParameterType.GetElementType();
                Array rest = Array.CreateInstance(et, Math.Max(0, args.Length - fixedCount));
                for (int j = 0; j < rest.Length; j++)
                {
                    object v;
                    if (!TryConvert(args[fixedCount + j], et, out v)) return false;
                    rest.SetValue(v, j);
                }
                bound[ps.Length - 1] = rest;
            }
            return true;
        }

        static bool TryConvert(object a, Type t, out object v)
        {
            v = null;
            Type under = Nullable.GetUnderlyingType(t);
            if (a == null || (a is string n && n == "null")) return !t.IsValueType || under != null;
            if (under != null) t = under;
            if (t.IsInstanceOfType(a) && !(a is string && t == typeof(object))) { v = a; return true; }
            if (typeof(Foundation.Databinding.View.BindingContext).IsAssignableFrom(t) && !(a is string))
            {
                // A list row's view passes its own binding context, the one that holds the row's item (the item itself:
                // a component made with `new` equals every other such item, as the engine's null does).
                v = UnityEngine.Object.FindObjectsOfType(t).Cast<Foundation.Databinding.View.BindingContext>().FirstOrDefault(b => a is UnityEngine.Object ? ReferenceEquals(b.DataInstance, a) : Equals(b.DataInstance, a));
                return v != null;
            }
            string s = a as string;
            try
            {
                if (s == null) { v = Convert.ChangeType(a, t, CultureInfo.InvariantCulture); return true; }
                if (t == typeof(object)) { v = Guess(s); return true; }
                if (t.IsEnum)
                {
                    object e;
                    if (!Enum.TryParse(t, s, true, out e)) return false;
                    v = e;
                    return true;
                }
                if (t == typeof(bool)) { bool b; if (!bool.TryParse(s, out b)) return false; v = b; return true; }
                if (t == typeof(Vector2) || t == typeof(Vector3))
                {
                    // "x,y" or "x,y,z": a touch position or a drag.
                    float[] f = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                    if (f.Length < 2) return false;
                    v = t == typeof(Vector2) ? (object)new Vector2(f[0], f[1]) : new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f);
                    return true;
                }
                if (t.IsPrimitive || t == typeof(decimal)) { v = Convert.ChangeType(s, t, CultureInfo.InvariantCulture); return true; }
            }
            catch (Exception) { return false; }
            return false;
        }

        static object Guess(string s)
        {
            bool b;
            int i;
            long l;
            double d;
            if (bool.TryParse(s, out b)) return b;
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
            if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
            return s;
        }

        // ------------------------------------------------------------------ state
        /// <summary>The scene, the current screen, the open dialogs and the public properties, fields and lists of what
        /// a tap reaches.</summary>
        public string State()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("scene: " + SceneName);
            SceneContext screen = CurrentScreen;
            sb.AppendLine("screen: " + (screen != null ? Describe(screen) + " " + screen.Status : "(none)"));
            List<DialogContext> dialogs = OpenDialogs;
            sb.AppendLine(dialogs.Count == 0 ? "dialogs: (none)" : "dialogs:");
            foreach (DialogContext d in dialogs) sb.AppendLine("  " + Describe(d) + " " + d.Status);
            GameObject target = TapTarget;
            if (target == null) return sb.ToString();
            sb.AppendLine("top: " + target.name);
            IEnumerable<GameObject> shown = new[] { target };
            if (target.GetComponent<BaseRealScene>() != null) shown = shown.Concat(target.transform.Cast<Transform>().Select(t => t.gameObject));
            foreach (GameObject g in shown)
                foreach (MonoBehaviour c in g.GetComponents<MonoBehaviour>())
                    if (c != null && IsGameType(c.GetType())) Members(sb, c, g == target ? "" : g.name + ": ");
            return sb.ToString();
        }

        static readonly Type[] BaseTypes = { typeof(BaseContext), typeof(SceneContext), typeof(DialogContext), typeof(ModuleContext), typeof(CommonBehaviour), typeof(BaseRealScene) };

        static bool IsGameType(Type t) { return t.Assembly == typeof(SceneManager).Assembly && t.Assembly != typeof(MonoBehaviour).Assembly; }

        static void Members(StringBuilder sb, MonoBehaviour c, string where)
        {
            sb.AppendLine("  " + where + c.GetType().Name);
            for (Type t = c.GetType(); t != null && IsGameType(t) && !BaseTypes.Contains(t); t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                foreach (PropertyInfo p in t.GetProperties(flags).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
                    sb.AppendLine("    " + p.Name + " = " + Read(() => p.GetValue(c)));
                foreach (FieldInfo f in t.GetFields(flags))
                    sb.AppendLine("    " + f.Name + " = " + Read(() => f.GetValue(c)));
            }
        }

        static string Read(Func<object> get)
        {
            try { return Show(get()); }
            catch (Exception e) { return "<" + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).GetType().Name + ">"; }
        }

        static string Show(object v)
        {
            if (v == null) return "null";
            if (v is UnityEngine.Object o) return o ? "<" + o.GetType().Name + " " + o.name + ">" : "<destroyed " + o.GetType().Name + ">";
            if (v is string s) return "\"" + s + "\"";
            if (v is IDictionary d) return d.GetType().Name + " (" + d.Count + ")";
            if (v is IEnumerable e)
            {
                List<object> items = e.Cast<object>().Take(1001).ToList();
                string count = items.Count > 1000 ? ">1000" : items.Count.ToString();
                return count + " [" + string.Join(", ", items.Take(10).Select(x => x == null ? "null" : x is string || x is UnityEngine.Object ? Show(x) : x.ToString())) + (items.Count > 10 ? ", ..." : "") + "]";
            }
            if (v is float f) return f.ToString(CultureInfo.InvariantCulture);
            if (v is double db) return db.ToString(CultureInfo.InvariantCulture);
            return v.ToString();
        }

        // ------------------------------------------------------------------ end
        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            try { EngineLoop.Quit(); } catch (Exception e) { Say("quit: " + e.Message); }
            if (Server != null) Server.Stop();
            Server = null;
        }
    }
}
