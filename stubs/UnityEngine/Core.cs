// Stand-in for Unity's engine API (objects, components, transforms and the frame loop): only
// what src/ and the example scene call. The host builds GameObjects and runs frames through it.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Only a null reference tests false here; in Unity a destroyed object also tests false,
        /// and this stub has no destroyed state.
        /// </summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null);
        /// <summary>
        /// Plain reference equality; Unity's == also counts a destroyed object as equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !ReferenceEquals(a, b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
    }

    public sealed class GameObject : Object
    {
        /// <summary>
        /// Every GameObject made, for the host's frame loop and hit tests.
        /// </summary>
        public static readonly List<GameObject> All = new List<GameObject>();
        public string name;
        private readonly List<Component> components = new List<Component>();
        private bool m_Active = true;

        /// <summary>
        /// Every object gets a RectTransform here; Unity's constructor gives a plain Transform.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            All.Add(this);
            Attach(new RectTransform());
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public IEnumerable<Component> Components => components;

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            var behaviours = new List<MonoBehaviour>();
            Collect(transform, behaviours);
            var before = behaviours.ConvertAll(b => b.gameObject.activeInHierarchy);
            m_Active = value;
            for (int i = 0; i < behaviours.Count; i++)
            {
                if (before[i] == behaviours[i].gameObject.activeInHierarchy) continue;
                if (before[i]) behaviours[i].Send("OnDisable");
                else behaviours[i].Activate();
            }
        }

        private static void Collect(Transform t, List<MonoBehaviour> list)
        {
            foreach (var c in t.gameObject.components)
                if (c is MonoBehaviour b) list.Add(b);
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), list);
        }

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Awake and OnEnable run at once when the object is already active, as in the engine.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            // Unlike Unity, this adds no components named by RequireComponent, ignores
            // DisallowMultipleComponent and accepts a second Transform.
            T component = Attach((T)Activator.CreateInstance(typeof(T), true));
            if (component is MonoBehaviour b && activeInHierarchy) b.Activate();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: setting it sends no OnEnable or OnDisable here, unlike Unity, whose
        /// enabled property sends them.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    /// <summary>
    /// The engine calls Awake, OnEnable, Start, Update, LateUpdate and OnDisable by name, whatever
    /// their access; so does this stand-in.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private bool awoken, started;

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            Send("OnEnable");
        }

        internal void Send(string message)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            // As in the engine, an exception in a message is logged and the frame goes on.
            try
            {
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        /// <summary>
        /// One frame for every active behaviour: Start once, then Update, then LateUpdate; then the
        /// canvases are laid out. The host calls it and sets the clock and input before.
        /// </summary>
        public static void RunFrame()
        {
            var behaviours = new List<MonoBehaviour>();
            foreach (var go in GameObject.All.ToArray())
                foreach (var c in go.Components)
                    if (c is MonoBehaviour b) behaviours.Add(b);
            foreach (var b in behaviours)
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    b.Send("Start");
                }
            foreach (var b in behaviours)
                if (b.isActiveAndEnabled) b.Send("Update");
            foreach (var b in behaviours)
                if (b.isActiveAndEnabled) b.Send("LateUpdate");
            Canvas.ForceUpdateCanvases();
            Input.EndFrame();
        }
    }

    public class Transform : Component
    {
        private Transform m_Parent;
        private readonly List<Transform> children = new List<Transform>();
        private Vector3 m_LocalPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => m_Parent; set => SetParent(value); }

        /// <summary>
        /// Keeps the local position (for a RectTransform, the anchored position) rather than the
        /// world position; Unity's one-argument SetParent keeps the world position.
        /// </summary>
        public void SetParent(Transform p)
        {
            m_Parent?.children.Remove(this);
            m_Parent = p;
            p?.children.Add(this);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => m_Parent == null ? 0 : m_Parent.children.IndexOf(this);

        public void SetAsLastSibling()
        {
            if (m_Parent == null) return;
            m_Parent.children.Remove(this);
            m_Parent.children.Add(this);
        }

        /// <summary>
        /// Matches only a direct child's exact name; Unity's Find also follows paths split by '/'.
        /// </summary>
        public Transform Find(string name)
        {
            foreach (var c in children)
                if (c.gameObject.name == name) return c;
            return null;
        }

        public virtual Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            return position + new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, d = p - position;
            return new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Vector3 s = lossyScale, o = position;
                return new Matrix4x4 { scale = new Vector3(1 / s.x, 1 / s.y, 1 / s.z), translation = new Vector3(-o.x / s.x, -o.y / s.y, -o.z / s.z) };
            }
        }
    }

    /// <summary>
    /// The rect is the parent's rect through the anchors plus sizeDelta, placed so that the pivot
    /// sits at the anchors' reference point plus anchoredPosition, as in the engine.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition { get; set; }

        private Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

        private Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 a = anchorMin + new Vector2((anchorMax.x - anchorMin.x) * pivot.x, (anchorMax.y - anchorMin.y) * pivot.y);
                return pr.min + new Vector2(pr.width * a.x, pr.height * a.y);
            }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float h = pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public override Vector3 localPosition
        {
            get => AnchorReference + anchoredPosition;
            set => anchoredPosition = (Vector2)value - AnchorReference;
        }

        /// <summary>
        /// Bottom left, top left, top right, bottom right, in world space.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.x, r.y));
            corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height));
            corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height));
            corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y));
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera is ignored, the screen point is taken as a world point, and true comes back
        /// every time; Unity returns false when the point can't be projected onto the rect's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        AnchoredPositionX = 1 << 1,
        AnchoredPositionY = 1 << 2,
        AnchorMinX = 1 << 8,
        AnchorMinY = 1 << 9,
        AnchorMaxX = 1 << 10,
        AnchorMaxY = 1 << 11,
        SizeDeltaX = 1 << 12,
        SizeDeltaY = 1 << 13,
        AnchoredPosition = AnchoredPositionX | AnchoredPositionY,
        Anchors = AnchorMinX | AnchorMinY | AnchorMaxX | AnchorMaxY,
        SizeDelta = SizeDeltaX | SizeDeltaY
    }

    /// <summary>
    /// In the engine this only locks fields in its inspector, which this stand-in has not.
    /// </summary>
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
        public void Clear() { }
    }

    public class Camera : Behaviour { }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBase : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
