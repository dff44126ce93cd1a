// Stand-in for the Unity engine's object model (UnityEngine): Object, GameObject, Component,
// MonoBehaviour with its lifecycle, coroutines and Invoke, Transform and RectTransform, and Host,
// the frame loop that the Unity player runs and that player/ and the tests drive here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// Imitates Unity's object model on plain lists: a GameObject holds its components with the
    /// Transform first and registers itself and its MonoBehaviours with Host, whose frame loop
    /// later runs their lifecycle methods and coroutines and carries out queued Destroy calls.
    /// </summary>
    public class Object {
        string m_Name;
        internal bool destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        /// <summary>
        /// Only a GameObject can be copied here, and anything else throws NotSupportedException;
        /// Unity's Instantiate also takes a component and copies its whole object.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object {
            GameObject go = original as GameObject;
            if (go == null) throw new NotSupportedException("Instantiate takes a GameObject here");
            return (T)(Object)go.Clone();
        }

        public static void Destroy(Object obj) {
            if (!ReferenceEquals(obj, null)) Host.destroyQueue.Add(obj);
        }

        /// <summary>
        /// Empty, as the stub has no scenes; in Unity the object survives a scene change.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public sealed class GameObject : Object {
        readonly List<Component> components = new List<Component>();
        bool m_Active = true;

        public GameObject(string name, params Type[] componentTypes) {
            this.name = name;
            Transform t = Array.Exists(componentTypes, c => c == typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(t);
            foreach (Type c in componentTypes) {
                if (c != typeof(RectTransform)) AddComponent(c);
            }
            Host.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy {
            get { return m_Active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only sets the flag; Unity also calls OnEnable or OnDisable at once, and this stub never
        /// calls either.
        /// </summary>
        public void SetActive(bool value) { m_Active = value; }

        void Attach(Component c) {
            c.gameObject = this;
            components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null) Host.behaviours.Add(b);
        }

        /// <summary>
        /// Unity calls Awake on a new component of an active object before AddComponent returns;
        /// here Awake waits for the next Host.Frame.
        /// </summary>
        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>() {
            foreach (Component c in components) {
                if (c is T && !c.destroyed) return (T)(object)c;
            }
            return default(T);
        }

        // Self first, then the children depth first, passing over the inactive ones; an inactive
        // object asked itself still searches below it.
        public T GetComponentInChildren<T>() {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found) {
            foreach (Component c in go.components) {
                if (c is T && !c.destroyed) found.Add((T)(object)c);
            }
            foreach (Transform child in go.transform.children) {
                if (child.gameObject.activeSelf) Collect(child.gameObject, found);
            }
        }

        internal IEnumerable<Component> Components { get { return components; } }

        // Copies this object, its children and components; references inside the copied hierarchy
        // point at the copies.
        internal GameObject Clone() {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(this, null, map);
            copy.name = name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map) {
                Component from = pair.Key as Component;
                if (from == null || from is Transform) continue;
                // Every instance field is copied, private unmarked ones too, and a list or array
                // is shared with the source; Unity copies only serialized fields and gives the
                // copy its own lists.
                for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        object value = f.GetValue(from);
                        Object target;
                        if (value is Object && map.TryGetValue((Object)value, out target)) value = target;
                        f.SetValue(pair.Value, value);
                    }
                }
            }
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
            RectTransform sourceRect = source.transform as RectTransform;
            GameObject copy = new GameObject(source.name, sourceRect != null ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.m_Active = source.m_Active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            if (sourceRect != null) ((RectTransform)copy.transform).size = sourceRect.size;
            foreach (Component c in source.components) {
                if (c is Transform) continue;
                map[c] = copy.AddComponent(c.GetType());
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component { }

    public class Coroutine {
        internal IEnumerator routine;
        internal double resumeAt;
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken;
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine c = new Coroutine { routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine to its next yield; a finished one is dropped.
        internal void Step(Coroutine c) {
            if (!c.routine.MoveNext()) {
                coroutines.Remove(c);
                return;
            }
            WaitForSeconds wait = c.routine.Current as WaitForSeconds;
            // Any other yielded value, a Coroutine too, waits no time, and Host.Frame steps
            // coroutines after Update, so one started in Update that yields null runs on in that
            // same frame; Unity resumes it a frame later, or when the yielded Coroutine ends.
            c.resumeAt = Host.time + (wait != null ? wait.seconds : 0.0);
        }

        public void StopAllCoroutines() { coroutines.Clear(); }

        public void Invoke(string methodName, float time) {
            Host.invokes.Add(new KeyValuePair<double, Action>(Host.time + time, () => Host.Call(this, methodName)));
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component {
        Vector3 m_LocalPosition;
        Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        // Rotation is kept as Euler angles and turns nothing.
        public Vector3 localEulerAngles { get; set; }
        public Transform parent { get { return m_Parent; } }

        /// <summary>
        /// Keeps the local position, so the world position moves with the new parent; Unity's
        /// SetParent(parent) keeps the world position by default.
        /// </summary>
        public void SetParent(Transform newParent) {
            if (m_Parent != null) m_Parent.children.Remove(this);
            m_Parent = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        public Vector3 lossyScale {
            get {
                Vector3 s = localScale;
                return m_Parent == null ? s : Vector3.Scale(m_Parent.lossyScale, s);
            }
        }

        // The parent's position plus the parent's scale times the local position.
        public Vector3 position {
            get {
                if (m_Parent == null) return m_LocalPosition;
                return m_Parent.position + Vector3.Scale(m_Parent.lossyScale, m_LocalPosition);
            }
            set {
                if (m_Parent == null) {
                    m_LocalPosition = value;
                    return;
                }
                Vector3 d = value - m_Parent.position;
                Vector3 s = m_Parent.lossyScale;
                m_LocalPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }
    }

    // A UI transform: its position is a point on the screen and its rect is centred on it.
    public class RectTransform : Transform {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }

        public Vector2 size { get; set; }

        public Rect rect { get { return new Rect(-size.x / 2, -size.y / 2, size.x, size.y); } }

        public void GetLocalCorners(Vector3[] corners) {
            float w = size.x / 2, h = size.y / 2;
            corners[0] = new Vector3(-w, -h, 0);
            corners[1] = new Vector3(-w, h, 0);
            corners[2] = new Vector3(w, h, 0);
            corners[3] = new Vector3(w, -h, 0);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float value) {
            size = axis == Axis.Horizontal ? new Vector2(value, size.y) : new Vector2(size.x, value);
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float value) {
            RectTransform p = parent as RectTransform;
            Vector2 parentSize = p != null ? p.size : new Vector2(Screen.width, Screen.height);
            Vector3 parentCentre = p != null ? p.position : new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            Vector3 pos = position;
            bool horizontal = edge == Edge.Left || edge == Edge.Right;
            SetSizeWithCurrentAnchors(horizontal ? Axis.Horizontal : Axis.Vertical, value);
            float sign = edge == Edge.Left || edge == Edge.Bottom ? -1f : 1f;
            float centre = (horizontal ? parentCentre.x : parentCentre.y) + sign * ((horizontal ? parentSize.x : parentSize.y) / 2 - inset - value / 2);
            position = horizontal ? new Vector3(centre, pos.y, pos.z) : new Vector3(pos.x, centre, pos.z);
        }
    }
}
