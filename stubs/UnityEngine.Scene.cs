// Stand-in for the Unity engine's scene objects: Object, GameObject, Component, Behaviour,
// MonoBehaviour with coroutines, Transform, and the frame loop that the engine runs
// (Engine.RunFrame). Only the members that the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    public class Object {
        public string name;

        /// <summary>
        /// Clones the object with its components and children; references inside the clone point
        /// at the clone, serialized fields are copied as Instantiate does.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object {
            var go = original as GameObject ?? ((Component) (Object) original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(go, map);
            foreach (var pair in map) {
                if (pair.Key is Component && !(pair.Key is Transform)) {
                    for (var t = pair.Key.GetType(); t != null; t = t.BaseType) {
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                            if (JsonUtility.IsSerialized(f)) f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
                        }
                    }
                }
            }
            // Only Awake runs here, while Unity's Instantiate also calls OnEnable on the clone's
            // enabled behaviours.
            if (clone.activeInHierarchy) clone.AwakeTree();
            return (T) map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
            // The clone keeps the source's name, whereas Unity appends "(Clone)" to the name of
            // the root object it returns.
            var go = new GameObject(source.name);
            go.activeSelf = source.activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.components) {
                if (!(c is Transform)) map[c] = go.Add(c.GetType(), false);
            }
            foreach (var child in source.transform.children) {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map) {
            if (value is Object o) return map.TryGetValue(o, out var c) ? c : o;
            if (value is Array array) {
                var copy = (Array) array.Clone();
                for (var i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list) {
                var copy = (IList) Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other object, such as an instance of a plain serializable class held in a field,
            // is shared between original and clone, whereas Unity gives the clone its own copy.
            return value;
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name = "GameObject") {
            this.name = name;
            this.transform = (Transform) Add(typeof(Transform), false);
        }

        public bool activeInHierarchy {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            activeSelf = value;
            // Only Awake is sent. Unlike Unity, neither OnEnable nor OnDisable is called when the
            // object is switched on or off.
            if (activeInHierarchy) AwakeTree();
        }

        public T AddComponent<T>() where T : Component {
            return (T) Add(typeof(T), activeInHierarchy);
        }

        internal Component Add(Type type, bool awake) {
            var c = (Component) Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Register(c);
            if (awake && c is MonoBehaviour mb) mb.DoAwake();
            return c;
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Inactive children are included, unlike Unity, whose GetComponentsInChildren without
        /// arguments skips inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() {
            return components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        internal void AwakeTree() {
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>()) {
                if (mb.gameObject.activeInHierarchy) mb.DoAwake();
            }
        }
    }

    public class Component : Object {
        [NonSerialized] public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public sealed class WaitForSeconds {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;
        class Routine { public IEnumerator body; public float resumeTime; public int frame; }
        List<Routine> routines = new List<Routine>();

        internal void DoAwake() {
            if (awoken) return;
            awoken = true;
            Engine.Call(this, "Awake");
        }

        public void StartCoroutine(IEnumerator routine) {
            var r = new Routine { body = routine };
            routines.Add(r);
            Step(r);
        }

        public void StopAllCoroutines() {
            routines.Clear();
        }

        void Step(Routine r) {
            if (!r.body.MoveNext()) {
                routines.Remove(r);
                return;
            }
            r.frame = Time.frameCount;
            r.resumeTime = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        internal void RunCoroutines() {
            foreach (var r in routines.ToArray()) {
                if (routines.Contains(r) && Time.frameCount > r.frame && Time.time >= r.resumeTime) Step(r);
            }
        }
    }

    public class Transform : Component {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Transform parent {
            get { return _parent; }
        }

        public void SetParent(Transform p, bool worldPositionStays = true) {
            var position = this.position;
            var rotation = this.rotation;
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) {
                this.position = position;
                this.rotation = rotation;
            }
        }

        public Vector3 position {
            get { return TransformPoint(Vector3.zero); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale {
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 point) {
            var p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point) {
            var p = _parent == null ? point : _parent.InverseTransformPoint(point);
            var q = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
        }

        public void LookAt(Vector3 worldPosition) {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }
    }

    /// <summary>
    /// The engine's frame loop: the program that hosts the game calls RunFrame once a frame.
    /// </summary>
    public static class Engine {
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<BoxCollider> colliders = new List<BoxCollider>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(Component c) {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is BoxCollider box) colliders.Add(box);
        }

        internal static void Call(MonoBehaviour mb, string message) {
            var key = (mb.GetType(), message);
            if (!methods.TryGetValue(key, out var m)) {
                for (var t = key.Item1; m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = m;
            }
            m?.Invoke(mb, null);
        }

        /// <summary>
        /// Start for behaviours not yet started, then Update, coroutines and LateUpdate, over the
        /// enabled behaviours of active objects.
        /// </summary>
        public static void RunFrame(float deltaTime) {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var live = behaviours.ToArray();
            bool Live(MonoBehaviour mb) { return mb.enabled && mb.gameObject.activeInHierarchy; }
            foreach (var mb in live) {
                if (!mb.started && Live(mb)) {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            foreach (var mb in live) if (mb.started && Live(mb)) Call(mb, "Update");
            // A deactivated object's coroutines are kept and resume once it is active again,
            // whereas Unity stops them for good when the object is deactivated.
            foreach (var mb in live) if (mb.gameObject.activeInHierarchy) mb.RunCoroutines();
            foreach (var mb in live) if (mb.started && Live(mb)) Call(mb, "LateUpdate");
        }
    }
}
