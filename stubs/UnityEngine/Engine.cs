// Plain stand-in for the Unity engine (not Unity's code): the frame loop, scenes, time, input, screen and
// log, written from what this project calls. Engine is the stand-in's own driver for the Host and tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static bool buildingPrefab;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Component> pendingAwake = new List<Component>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        internal static string pendingLevel;

        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Builds a prefab asset: it gets no messages, is not found and survives scene loads.</summary>
        public static GameObject CreatePrefab(string name, Action<GameObject> build)
        {
            bool previous = buildingPrefab;
            buildingPrefab = true;
            try
            {
                GameObject prefab = new GameObject(name);
                build(prefab);
                return prefab;
            }
            finally { buildingPrefab = previous; }
        }

        /// <summary>Destroys every object, prefabs included, and sets time, input and screen back.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            objects.Clear();
            destroyQueue.Clear();
            pendingAwake.Clear();
            scenes.Clear();
            pendingLevel = null;
            QuitRequested = false;
            Application.loadedLevelName = string.Empty;
            Time.Reset();
            Input.Reset();
            Screen.SetResolution(1024, 768, false);
            Physics.Reset();
        }

        public static void LoadScene(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.isAsset && !go.transform.root.gameObject.keep) DestroyNow(go);
            Physics.Reset();
            Application.loadedLevelName = name;
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (Component c in pendingAwake.ToArray()) Awaken(c);
            pendingAwake.Clear();
        }

        /// <summary>Runs frames for the given seconds of real time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            List<Event> events = Input.BeginFrame();
            Time.BeginFrame();
            Call("Start");
            if (Time.timeScale > 0)
            {
                Time.fixedAccumulator += FrameTime * Time.timeScale;
                while (Time.fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
                {
                    Time.fixedAccumulator -= Time.fixedDeltaTime;
                    Time.fixedTime += Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    Call("FixedUpdate");
                    Physics.Step(Time.fixedDeltaTime);
                    Time.inFixedStep = false;
                }
            }
            Call("Update");
            Call("LateUpdate");
            // OnRenderImage gets two new, undrawn screen-sized textures, not the camera's rendered
            // image and target that Unity passes.
            foreach (Camera camera in Object.FindObjectsOfType(typeof(Camera)))
                foreach (MonoBehaviour b in camera.gameObject.GetComponents<MonoBehaviour>())
                    if (b.enabled && b.awoken)
                        Invoke(b, "OnRenderImage", new RenderTexture(Screen.width, Screen.height, 24), new RenderTexture(Screen.width, Screen.height, 24));
            foreach (Event e in events) GuiPass(e);
            GuiPass(new Event { type = EventType.Layout });
            GUI.BeginRepaint();
            GuiPass(new Event { type = EventType.Repaint });
            EndOfFrame();
        }

        static void GuiPass(Event e)
        {
            Event.current = e;
            foreach (MonoBehaviour b in Live())
            {
                GUI.ResetState();
                Invoke(b, "OnGUI");
            }
        }

        /// <summary>
        /// Queued destroys happen only here, after LateUpdate, OnRenderImage and every OnGUI pass,
        /// so those still reach objects destroyed earlier in the frame; Unity finishes delayed
        /// destruction after the Update loop and before rendering.
        /// </summary>
        static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadScene(level);
                EndOfFrame();
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.destroyed = true;
                go.transform.destroyed = true;
                go.transform.SetParentLocal(null);
                objects.Remove(go);
            }
            else if (o is Component c && !(c is Transform && !c.gameObject.destroyed))
            {
                if (c is MonoBehaviour && c.awoken) Invoke((MonoBehaviour)c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else if (!(o is Component)) o.destroyed = true;
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || go.isAsset || !go.activeInHierarchy) continue;
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                    if (!b.destroyed && b.enabled && b.awoken && go.activeInHierarchy) yield return b;
            }
        }

        static void Call(string message)
        {
            foreach (MonoBehaviour b in Live())
            {
                if (!b.started)
                {
                    b.started = true;
                    Invoke(b, "Start");
                }
                if (message != "Start") Invoke(b, message);
            }
        }

        /// <summary>Awake when added to an active scene object; while a scene loads, after it is built.</summary>
        internal static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed || c.isAsset || !c.gameObject.activeInHierarchy) return;
            if (loading)
            {
                if (!pendingAwake.Contains(c)) pendingAwake.Add(c);
                return;
            }
            c.awoken = true;
            if (c is MonoBehaviour b) Invoke(b, "Awake");
        }

        /// <summary>Components whose only constructors take arguments are made with default ones.</summary>
        internal static Component Create(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) return (Component)ctor.Invoke(null);
            ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).First();
            return (Component)ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
        }

        /// <summary>
        /// Calls the named method, private or inherited, if the script has one; an exception is
        /// printed and the frame goes on. Returns whether a method was found.
        /// </summary>
        internal static bool Invoke(MonoBehaviour target, string name, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), name);
            if (method == null) return false;
            ParameterInfo[] parameters = method.GetParameters();
            object[] passed = new object[parameters.Length];
            for (int i = 0; i < passed.Length; i++) passed[i] = i < args.Length ? args[i] : null;
            try { method.Invoke(target, passed); }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException;
                string frame = (inner.StackTrace ?? string.Empty).Split('\n')[0].Trim();
                Console.WriteLine(inner.GetType().Name + ": " + inner.Message + " " + frame);
            }
            return true;
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name), out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 2 && !m.IsAbstract);
            methods[(type, name)] = found;
            return found;
        }
    }

    public static class Time
    {
        internal static float fixedAccumulator;
        internal static bool inFixedStep;
        static float frameDelta;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float time { get { return inFixedStep ? fixedTime : (float)scaledTime; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float fixedTime { get; internal set; }
        /// <summary>
        /// This counts simulated frames times Engine.FrameTime, not wall-clock seconds as in Unity,
        /// so it only moves when a frame runs.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)realTime; } }
        public static int frameCount { get; private set; }
        static double scaledTime, realTime;

        internal static void BeginFrame()
        {
            frameCount++;
            realTime = frameCount * (double)Engine.FrameTime;
            // Every frame lasts exactly Engine.FrameTime scaled by timeScale. With a timeScale of
            // 1 that is 0.02 seconds, which matches fixedDeltaTime, so one fixed step runs per
            // frame. In Unity, deltaTime is the measured length of the last frame.
            frameDelta = Engine.FrameTime * timeScale;
            scaledTime += frameDelta;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            fixedAccumulator = frameDelta = 0f;
            scaledTime = realTime = 0;
            fixedTime = 0f;
            frameCount = 0;
            inFixedStep = false;
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = string.Empty;
        /// <summary>
        /// This is always false here, while Unity gives true when the game runs inside the Editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }

        /// <summary>The level loads at the end of the frame.</summary>
        public static void LoadLevel(string name) { Engine.pendingLevel = name; }

        /// <summary>
        /// This only records the request: Engine.Run stops before its next frame and the process
        /// goes on, whereas a Unity player shuts down.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;

        /// <summary>
        /// The fullscreen argument is ignored; only the size changes, at once. In Unity it also
        /// sets the display mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// This writes to standard output exactly as Log does, with no error level or stack trace
        /// as Unity's console gives.
        /// </summary>
        public static void LogError(object message) { Console.WriteLine(message); }
        /// <summary>
        /// This body is empty, so nothing is drawn; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    /// <summary>
    /// Keys and buttons pressed or released through the stand-in-only methods take effect at the
    /// start of the next frame; Down and Up last that one frame.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static readonly List<Action> queued = new List<Action>();
        static List<Event> events = new List<Event>();

        public static Vector3 mousePosition { get; private set; }
        public static bool eatKeyPressOnTextFieldFocus { get; set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

        /// <summary>"Horizontal" and "Vertical" from the arrow and WASD keys, -1 to 1.</summary>
        public static float GetAxis(string axisName)
        {
            // The value jumps straight to -1, 0 or 1 as keys change, and opposite keys held
            // together give 0. Unity's keyboard axes move toward the target by sensitivity and
            // return by gravity, so values in between occur there.
            if (axisName == "Horizontal") return Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow);
            if (axisName == "Vertical") return Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        static float Axis(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }

        public static void PressKey(KeyCode key)
        {
            queued.Add(() => { held.Add(key); down.Add(key); events.Add(new Event { type = EventType.KeyDown, keyCode = key }); });
        }

        public static void ReleaseKey(KeyCode key)
        {
            queued.Add(() => { held.Remove(key); up.Add(key); events.Add(new Event { type = EventType.KeyUp, keyCode = key }); });
        }

        public static void PressMouse(int button)
        {
            queued.Add(() => { mouseHeld[button] = true; mouseDown[button] = true; events.Add(MouseEvent(EventType.MouseDown, button)); });
        }

        public static void ReleaseMouse(int button)
        {
            queued.Add(() => { mouseHeld[button] = false; mouseUp[button] = true; events.Add(MouseEvent(EventType.MouseUp, button)); });
        }

        /// <summary>Screen pixels, origin bottom left.</summary>
        public static void MoveMouse(float x, float y)
        {
            queued.Add(() => mousePosition = new Vector3(x, y, 0f));
        }

        /// <summary>Each character reaches the GUI as a KeyDown event; '\b' erases.</summary>
        public static void Type(string text)
        {
            foreach (char c in text) queued.Add(() => events.Add(new Event { type = EventType.KeyDown, character = c }));
        }

        static Event MouseEvent(EventType type, int button)
        {
            return new Event { type = type, button = button, mousePosition = new Vector2(mousePosition.x, Screen.height - mousePosition.y) };
        }

        internal static List<Event> BeginFrame()
        {
            down.Clear();
            up.Clear();
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
            events = new List<Event>();
            foreach (Action a in queued.ToArray()) a();
            queued.Clear();
            return events;
        }

        internal static void Reset()
        {
            held.Clear();
            queued.Clear();
            BeginFrame();
            for (int i = 0; i < 3; i++) mouseHeld[i] = false;
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>
    /// These keys are numbered in order from 0, so a cast to int or char differs from Unity, whose
    /// values follow ASCII for these keys (Space is 32, A is 97).
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        LeftShift, RightShift, LeftControl, RightControl,
    }
}
