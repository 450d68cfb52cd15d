// Stand-in for the Unity engine's object model and player loop: Object, GameObject, Component,
// Behaviour, MonoBehaviour with coroutines, Time and Resources. FrameRunner, the stand-in's own class
// and no Unity API, runs the frames that the engine would run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>Every live object, in creation order: scene objects and assets alike.</summary>
        internal static readonly List<Object> All = new List<Object>();
        private static int nextId;
        private readonly int id = ++nextId;
        private string objectName = "";
        internal bool destroyed;
        public Object() { All.Add(this); }
        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && !this;
        /// <summary>A destroyed object counts as null, as in the engine.</summary>
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) { bool aNull = !a, bNull = !b; return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>Carried out at the end of the frame.</summary>
        public static void Destroy(Object target) { if (target && !FrameRunner.PendingDestroy.Contains(target)) FrameRunner.PendingDestroy.Add(target); }
        public static T[] FindObjectsOfType<T>() where T : Object =>
            All.OfType<T>().Where(o => o && (!(o is Component c) || c.gameObject.activeInHierarchy)).ToArray();
        internal virtual void DestroyNow() { destroyed = true; All.Remove(this); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        public int layer;
        public Transform transform { get; }
        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (Type type in types) if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }
        public GameObject gameObject => this;
        public bool activeInHierarchy => active && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// In this stub this only stores the flag; Unity also sends OnEnable or OnDisable to the
        /// object's behaviours.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            // In this stub Awake is sent at once even on an inactive GameObject, and OnEnable and
            // Start are never sent; Unity runs Awake only once the object is active, then sends
            // OnEnable, and calls Start before the first Update.
            FrameRunner.Send(component, "Awake");
            return component;
        }
        private void Attach(Component component) { component.gameObject = this; components.Add(component); }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, found);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t; t = t.parent) { T found = t.gameObject.GetComponent<T>(); if (found != null) return found; }
            return default;
        }
        internal override void DestroyNow()
        {
            foreach (Transform child in transform.children.ToArray()) if (child.gameObject) child.gameObject.DestroyNow();
            transform.SetParent(null, false);
            foreach (Component component in components.ToArray().Reverse()) if (component) component.DestroyNow();
            base.DestroyNow();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject != null ? gameObject.name : base.name; set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        internal override void DestroyNow()
        {
            // This stub sends only OnDestroy; Unity first sends OnDisable to a behaviour that was
            // enabled on an active object.
            if (this is MonoBehaviour) FrameRunner.Send(this, "OnDestroy");
            gameObject.components.Remove(this);
            FrameRunner.Routines.RemoveAll(r => r.Owner == this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// In this stub setting this only stores the flag; Unity sends OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => this && enabled && gameObject.activeInHierarchy;
    }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal MonoBehaviour Owner;
        internal int StartFrame;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; FrameRunner resumes it from the next frame on.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { Owner = this, StartFrame = Time.frameCount };
            coroutine.Stack.Push(routine);
            if (FrameRunner.Resume(coroutine)) FrameRunner.Routines.Add(coroutine);
            return coroutine;
        }
    }

    public static class Time
    {
        private static double now;
        public static float time => (float)now;
        public static double timeAsDouble => now;
        public static float unscaledTime => (float)now;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime => deltaTime;
        public static int frameCount { get; private set; }
        internal static void Advance(float delta) { deltaTime = delta; now += delta; frameCount++; }
    }

    public static class Resources
    {
        /// <summary>Every live object of the type, inactive ones and assets included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.All.OfType<T>().Where(o => o).ToArray();
    }

    /// <summary>The input that the host sets for one frame.</summary>
    public sealed class FrameInput
    {
        public readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        public readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        public float MouseX, MouseY;
        public bool ButtonDown, ButtonUp;
    }

    /// <summary>
    /// The stand-in's own player loop, no Unity API. Each frame: advance Time, apply the host's input,
    /// Update, coroutines, LateUpdate, OnGUI (Layout, then Repaint), then the pending destroys.
    /// </summary>
    public static class FrameRunner
    {
        public const float FrameTime = 1f / 30f;
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> Routines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        public static FrameInput Input { get; private set; } = new FrameInput();

        public static void Step(FrameInput input = null)
        {
            Time.Advance(FrameTime);
            Input = input ?? new FrameInput();
            foreach (MonoBehaviour behaviour in Active()) Send(behaviour, "Update");
            // Here a routine whose owner is disabled or inactive only waits, and it resumes once
            // the owner is active again. In Unity, disabling the behaviour does not pause its
            // coroutines, and deactivating the GameObject stops them for good.
            foreach (Coroutine routine in Routines.ToArray())
                if (routine.StartFrame < Time.frameCount && routine.Owner && routine.Owner.isActiveAndEnabled && !Resume(routine)) Routines.Remove(routine);
            foreach (MonoBehaviour behaviour in Active()) Send(behaviour, "LateUpdate");
            GUI.Drawn.Clear();
            foreach (EventType type in new[] { EventType.Layout, EventType.Repaint }) {
                Event.current = new Event { type = type };
                foreach (MonoBehaviour behaviour in Active()) Send(behaviour, "OnGUI");
            }
            FlushDestroys();
        }

        /// <summary>Destroys every object, as a scene unload does; Time runs on.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Object.All.OfType<GameObject>().Where(g => !g.transform.parent).ToArray()) Object.Destroy(go);
            FlushDestroys();
            foreach (Object o in Object.All.ToArray()) o.DestroyNow();
            Routines.Clear();
            Physics.IgnoredPairs.Clear();
            GUI.Drawn.Clear();
            Input = new FrameInput();
        }

        private static void FlushDestroys()
        {
            while (PendingDestroy.Count > 0) {
                Object target = PendingDestroy[0];
                PendingDestroy.RemoveAt(0);
                if (target) target.DestroyNow();
            }
        }

        private static List<MonoBehaviour> Active() => Object.All.OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled).ToList();

        /// <summary>Calls a message method by name, private or not, as the engine does; an exception is logged.</summary>
        internal static void Send(Component target, string message)
        {
            MethodInfo method;
            if (!messages.TryGetValue((target.GetType(), message), out method)) {
                for (Type type = target.GetType(); type != null && method == null; type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(target.GetType(), message)] = method;
            }
            if (method == null) return;
            try { method.Invoke(target, null); }
            catch (TargetInvocationException exception) { Console.WriteLine("[Error  : Unity Log] " + exception.InnerException); }
        }

        /// <summary>Runs a coroutine to its next yield; false once it has finished.</summary>
        internal static bool Resume(Coroutine coroutine)
        {
            try {
                while (coroutine.Stack.Count > 0) {
                    IEnumerator top = coroutine.Stack.Peek();
                    if (!top.MoveNext()) { coroutine.Stack.Pop(); continue; }
                    if (top.Current is IEnumerator nested) { coroutine.Stack.Push(nested); continue; }
                    return true;
                }
            } catch (Exception exception) { Console.WriteLine("[Error  : Unity Log] " + exception); }
            return false;
        }
    }
}
