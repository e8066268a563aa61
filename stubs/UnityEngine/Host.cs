// Stand-in for the UnityEngine engine: the frame loop (EngineHost), Time, coroutines, messages and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    // Stand-in's own: called by the host program, not by the engine's API.
    public static class EngineHost
    {
        static string _prefsPath = Path.Combine(AppContext.BaseDirectory, "prefs.xml");

        // Stand-in's own: the folder Resources.Load reads.
        public static readonly string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        // Stand-in's own: the PlayerPrefs file; setting it reloads PlayerPrefs from that file.
        public static string prefsPath
        {
            get { return _prefsPath; }
            set { _prefsPath = value; PlayerPrefs.Load(); }
        }

        // Stand-in's own: what Input.mousePosition returns (screen pixels, origin bottom-left).
        public static Vector3 mousePosition;

        // Stand-in's own: set by Application.Quit().
        public static bool quitRequested;

        // The UI library's per-frame hook, run after the engine's part of each frame.
        internal static Action onFrame;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> pendingStart = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<ResourceRequest> requests = new List<ResourceRequest>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string sceneName = "", pendingScene;
        internal static AsyncOperation pendingOp;
        internal static double time, unscaledTime;
        internal static int frame;

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double at;
        }

        // Stand-in's own: build creates the scene's GameObjects and components.
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        // Stand-in's own: Input.GetKeyDown(key) is true during the next frame only.
        public static void PressKey(KeyCode key) { keysPressed.Add(key); }

        // Stand-in's own: the contact the physics would report between two objects with enabled colliders;
        // OnTriggerEnter if either collider is a trigger, else OnCollisionEnter, each told about the other.
        public static void Contact(GameObject a, GameObject b)
        {
            if (!a || !b) return;
            Collider ca = a.GetComponent<Collider>(), cb = b.GetComponent<Collider>();
            if (ca == null || cb == null || !ca.enabled || !cb.enabled) return;
            bool trigger = ca.isTrigger || cb.isTrigger;
            SendAll(a, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)cb : new Collision(cb));
            if (b) SendAll(b, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)ca : new Collision(ca));
        }

        // Stand-in's own: runs one frame of the given length in seconds.
        public static void Step(float seconds)
        {
            frame++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            time += Time.deltaTime;
            unscaledTime += seconds;
            keysDown.Clear();
            keysDown.UnionWith(keysPressed);
            keysPressed.Clear();

            // Loads asked for before this frame.
            foreach (var r in requests.ToArray())
            {
                if (r.frame >= frame) continue;
                requests.Remove(r);
                r.asset = Resources.Load(r.path);
                r.progress = 1;
                r.isDone = true;
            }
            if (pendingOp != null)
            {
                AsyncOperation op = pendingOp;
                if (--op.framesLeft > 0)
                {
                    op.progress = Math.Min(0.9f, op.progress + 0.3f);
                }
                else
                {
                    pendingOp = null;
                    LoadScene(op.scene);
                    op.progress = 1;
                    op.isDone = true;
                }
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }

            pendingStart.RemoveAll(c => c.destroyed);
            foreach (var c in pendingStart.ToArray())
            {
                if (c.destroyed || !c.gameObject.activeInHierarchy || !((Behaviour)c).enabled) continue;
                pendingStart.Remove(c);
                c.started = true;
                Send(c, "Start");
            }

            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.comps.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.started && mb.enabled && !mb.destroyed) Send(mb, "Update");
                }
            }

            foreach (var co in coroutines.ToArray())
            {
                if (co.Alive() && !co.endOfFrame && co.yieldFrame < frame && co.Ready()) co.Advance();
            }
            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > time + 1e-6 || !invokes.Remove(inv) || !inv.owner) continue;
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Call(m, inv.owner, null);
            }

            // End of frame.
            foreach (var co in coroutines.ToArray())
            {
                if (co.endOfFrame && co.Alive()) co.Advance();
            }
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list) Object.DestroyImmediate(o);
            }
            coroutines.RemoveAll(co => co.done);

            try
            {
                onFrame?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            keysDown.Clear();
        }

        // Stand-in's own: destroys every object (also those kept by DontDestroyOnLoad) and clears all pending work.
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) go.Kill();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            requests.Clear();
            keysPressed.Clear();
            keysDown.Clear();
            pendingScene = null;
            pendingOp = null;
            sceneName = "";
            quitRequested = false;
            Time.timeScale = 1;
        }

        // Destroys the objects not kept by DontDestroyOnLoad, then builds the scene registered under that name.
        static void LoadScene(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered.");
                return;
            }
            foreach (var go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keep) go.Kill();
            }
            sceneName = name;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        static void SendAll(GameObject go, string msg, object arg)
        {
            foreach (var c in go.comps.ToArray())
            {
                if (c is MonoBehaviour && c.awoken && !c.destroyed) Send(c, msg, arg);
            }
        }

        // Calls a message method (private too) if the component's class has one; errors are logged as the engine does.
        internal static void Send(Component c, string msg, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), msg, args.Length);
            if (m != null) Call(m, c, m.GetParameters().Length == 0 ? null : args);
        }

        static void Call(MethodInfo m, object target, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
        }

        // A method named name with no parameter or with argCount parameters, declared at or below MonoBehaviour.
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name + argCount), out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == name && (n == argCount || n == 0) && (found == null || n == argCount)) found = m;
                }
            }
            methods[(type, name + argCount)] = found;
            return found;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal int yieldFrame;
        double resumeAt;
        Func<bool> until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        // A coroutine ends with its owner or when the owner's object is inactive.
        internal bool Alive()
        {
            if (!done && (!owner || !owner.gameObject.activeInHierarchy)) done = true;
            return !done;
        }

        internal bool Ready() { return until != null ? until() : resumeAt <= EngineHost.time + 1e-6; }

        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                yieldFrame = EngineHost.frame;
                endOfFrame = cur is WaitForEndOfFrame;
                resumeAt = cur is WaitForSeconds w ? EngineHost.time + w.seconds : 0;
                if (cur is AsyncOperation op) until = () => op.isDone;
                else if (cur is Coroutine c) until = () => c.done;
                else until = null;
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int framesLeft = 3;
        internal string scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal string path;
        internal int frame;
        public Object asset { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // The scene changes at the start of the next frame.
        public static void LoadScene(string sceneName) { EngineHost.pendingScene = sceneName; }

        // Progress rises over the next frames; the third frame loads the scene and the operation is done.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { scene = sceneName };
            EngineHost.pendingOp = op;
            return op;
        }

        public static Scene GetActiveScene() { return new Scene { name = EngineHost.sceneName }; }
    }
}
