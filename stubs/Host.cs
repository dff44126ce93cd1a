// Stand-in for the Unity player loop (no such class in Unity): runs frames of 1/60 s of game time,
// delivers the host's input, and tells the app it goes to background, returns or closes. Used by
// player/ and the tests only.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine {
    /// <summary>
    /// Runs one frame as a fixed sequence: Awake, then Start for each newly active behaviour,
    /// queued input and pointer events, Update, due coroutines and Invoke calls, DOTween, OnGUI,
    /// and finally queued Destroy calls. Each frame adds frameTime to time, however much real time
    /// passes.
    /// </summary>
    public static class Host {
        public const float frameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<KeyValuePair<double, Action>> invokes = new List<KeyValuePair<double, Action>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        static readonly List<Touch> nextTouches = new List<Touch>();
        static readonly List<KeyValuePair<GameObject, int>> nextPointer = new List<KeyValuePair<GameObject, int>>();
        static readonly List<KeyCode> nextKeys = new List<KeyCode>();
        static Vector2? nextGuiClick;

        public static double time { get; private set; }
        public static bool quitRequested { get; internal set; }
        public static readonly List<string> log = new List<string>();
        // Where log lines go as they happen (the player prints them).
        public static Action<string> onLog;

        public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

        // A new world: no objects, time 0, and (unless kept) no prefs.
        public static void Reset(bool keepPrefs = false) {
            foreach (GameObject go in objects) go.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            nextTouches.Clear();
            nextPointer.Clear();
            nextKeys.Clear();
            nextGuiClick = null;
            Input.Clear();
            GUI.buttons.Clear();
            DG.Tweening.DOTween.active.Clear();
            log.Clear();
            time = 0;
            quitRequested = false;
            PlayerPrefs.Reset(keepPrefs);
        }

        public static void Write(string line) {
            log.Add(line);
            if (onLog != null) onLog(line);
        }

        // Input for the next frame.
        public static void AddTouch(int fingerId, TouchPhase phase, Vector2 position) {
            nextTouches.Add(new Touch { fingerId = fingerId, phase = phase, position = position });
        }
        public static void AddKey(KeyCode key) { nextKeys.Add(key); }
        // 1 pointer down, 2 pointer up, 3 pointer up and click.
        public static void AddPointer(GameObject go, int kind) { nextPointer.Add(new KeyValuePair<GameObject, int>(go, kind)); }
        public static void AddGuiClick(Vector2 guiPoint) { nextGuiClick = guiPoint; }

        public static void Run(float seconds) {
            int frames = (int)Math.Round(seconds / frameTime);
            for (int i = 0; i < frames && !quitRequested; i++) Frame();
        }

        public static void Frame() {
            time += frameTime;
            foreach (MonoBehaviour b in behaviours.ToArray()) {
                if (b.destroyed || !b.gameObject.activeInHierarchy) continue;
                // Awake comes in the first frame in which the object is active, not when the
                // component is created as in Unity.
                if (!b.awoken) {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray()) {
                if (b.destroyed || b.started || !b.gameObject.activeInHierarchy) continue;
                b.started = true;
                Call(b, "Start");
            }

            Input.Set(nextTouches, nextKeys);
            nextTouches.Clear();
            nextKeys.Clear();
            KeyValuePair<GameObject, int>[] pointer = nextPointer.ToArray();
            nextPointer.Clear();
            foreach (KeyValuePair<GameObject, int> p in pointer) RaisePointer(p.Key, p.Value);

            foreach (MonoBehaviour b in behaviours.ToArray()) {
                if (b.started && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "Update");
            }

            foreach (MonoBehaviour b in behaviours.ToArray()) {
                foreach (Coroutine c in b.coroutines.ToArray()) {
                    if (b.destroyed || !b.coroutines.Contains(c) || c.resumeAt > time + 1e-6) continue;
                    Guard(() => b.Step(c), b.coroutines, c);
                }
            }
            KeyValuePair<double, Action>[] due = invokes.FindAll(i => i.Key <= time + 1e-6).ToArray();
            invokes.RemoveAll(i => i.Key <= time + 1e-6);
            foreach (KeyValuePair<double, Action> i in due) Guard(i.Value, null, null);

            DG.Tweening.DOTween.Update(frameTime);

            GUI.buttons.Clear();
            GUI.click = nextGuiClick;
            nextGuiClick = null;
            // OnGUI runs once per frame; Unity calls it several times, for layout, repaint and
            // each input event.
            foreach (MonoBehaviour b in behaviours.ToArray()) {
                if (b.started && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnGUI");
            }
            GUI.click = null;

            ProcessDestroys();
            Input.Clear();
        }

        static void RaisePointer(GameObject go, int kind) {
            if (go == null) return;
            PointerEventData data = new PointerEventData { position = go.transform.position };
            foreach (Component c in new List<Component>(go.Components)) {
                if (kind == 1 && c is IPointerDownHandler) Guard(() => ((IPointerDownHandler)c).OnPointerDown(data), null, null);
                if (kind >= 2 && c is IPointerUpHandler) Guard(() => ((IPointerUpHandler)c).OnPointerUp(data), null, null);
            }
            if (kind != 3) return;
            foreach (Component c in new List<Component>(go.Components)) {
                if (c is IPointerClickHandler) Guard(() => ((IPointerClickHandler)c).OnPointerClick(data), null, null);
            }
        }

        public static void Pause(bool paused) {
            foreach (MonoBehaviour b in behaviours.ToArray()) {
                if (!b.destroyed) Call(b, "OnApplicationPause", paused);
            }
        }

        public static void Quit() {
            if (quitRequested) return;
            foreach (MonoBehaviour b in behaviours.ToArray()) {
                if (!b.destroyed) Call(b, "OnApplicationQuit");
            }
            quitRequested = true;
        }

        // Calls a lifecycle or invoked method by name, the most derived declaration first; an
        // exception is logged and the frame goes on, as in Unity.
        internal static void Call(MonoBehaviour b, string name, params object[] args) {
            MethodInfo m = Find(b.GetType(), name, args.Length);
            if (m != null) Guard(() => m.Invoke(b, args), null, null);
        }

        static MethodInfo Find(Type type, string name, int argCount) {
            string key = type.FullName + "." + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name == name && m.GetParameters().Length == argCount) found = m;
                }
            }
            methods[key] = found;
            return found;
        }

        static void Guard(Action action, List<Coroutine> owner, Coroutine c) {
            try {
                action();
            } catch (Exception e) {
                if (owner != null) owner.Remove(c);
                LogException(e);
            }
        }

        public static void LogException(Exception e) {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Write("error: " + e.GetType().Name + ": " + e.Message + " " + FirstFrame(e));
        }

        static string FirstFrame(Exception e) {
            string trace = e.StackTrace ?? string.Empty;
            int end = trace.IndexOf('\n');
            return (end < 0 ? trace : trace.Substring(0, end)).Trim();
        }

        static void ProcessDestroys() {
            while (destroyQueue.Count > 0) {
                Object[] queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queue) {
                    GameObject go = o as GameObject;
                    if (go != null) DestroyTree(go);
                    else o.destroyed = true;
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        /// <summary>
        /// Marks objects destroyed without calling OnDestroy, which Unity sends to each destroyed
        /// behaviour.
        /// </summary>
        static void DestroyTree(GameObject go) {
            if (go.destroyed) return;
            go.destroyed = true;
            foreach (Component c in go.Components) c.destroyed = true;
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.transform.SetParent(null);
            objects.Remove(go);
        }
    }
}
