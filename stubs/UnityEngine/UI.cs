// Stand-in for Unity's UI API (events, pointer events, UI components, layout): only what
// src/ and the example scene call. Drawing is left out: components hold their state.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke()
        {
            foreach (var l in listeners.ToArray()) l();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0)
        {
            foreach (var l in listeners.ToArray()) l(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        /// <summary>
        /// This stub never calls it when a rect's size changes; Unity calls it whenever the rect's
        /// dimensions change.
        /// </summary>
        protected virtual void OnRectTransformDimensionsChange() { }
    }

    public class PointerEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Camera pressEventCamera => null;
        public Vector2 scrollDelta { get; set; }
        public bool IsScrolling() => scrollDelta.sqrMagnitude > 0;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Text : UIBehaviour
    {
        public string text = "";
        public Color color = Color.black;
        public FontStyle fontStyle;
    }

    public class Image : UIBehaviour
    {
        public Color color = Color.white;
    }

    /// <summary>
    /// A group that starts with none of its toggles on switches its first on.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        protected override void Start()
        {
            if (toggles.Count > 0 && !toggles.Exists(t => t.isOn)) toggles[0].isOn = true;
        }
    }

    /// <summary>
    /// Switching a toggle of a group on switches the group's others off.
    /// </summary>
    public class Toggle : UIBehaviour
    {
        private bool m_IsOn;
        private ToggleGroup m_Group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.toggles.Remove(this);
                m_Group = value;
                m_Group?.toggles.Add(this);
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group != null)
                    foreach (var t in m_Group.toggles.ToArray())
                        if (t != this) t.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : UIBehaviour
    {
        private float m_Value;
        public float size;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>
    /// A left press or drag moves the handle to the pointer along its parent's rect, the value
    /// going from 0 at the start to 1 at the end.
    /// </summary>
    public class Slider : UIBehaviour, IPointerDownHandler, IDragHandler
    {
        public enum Direction { LeftToRight, BottomToTop }
        /// <summary>
        /// A plain field: setting it in code neither moves the handle nor fires onValueChanged, as
        /// Unity's value property does, and there is no minValue or maxValue, so the range is fixed
        /// at 0 to 1.
        /// </summary>
        public float value;
        public Direction direction;
        public RectTransform handleRect;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public void OnPointerDown(PointerEventData eventData) => OnDrag(eventData);

        public void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            int axis = direction == Direction.BottomToTop ? 1 : 0;
            RectTransform area = (RectTransform)handleRect.parent;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(area, eventData.position, null, out Vector2 point);
            float v = Mathf.Clamp01((point[axis] - area.rect.min[axis]) / area.rect.size[axis]);
            if (v == value) return;
            value = v;
            Vector2 anchorMin = handleRect.anchorMin, anchorMax = handleRect.anchorMax;
            anchorMin[axis] = anchorMax[axis] = v;
            handleRect.anchorMin = anchorMin;
            handleRect.anchorMax = anchorMax;
            onValueChanged.Invoke(v);
        }
    }

    public class Button : UIBehaviour, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();
        public void OnPointerClick(PointerEventData eventData)
        {
            // Unity's Button also ignores the click when the button is not active or not
            // interactable; this one checks only which button was pressed.
            if (eventData.button == PointerEventData.InputButton.Left) onClick.Invoke();
        }
    }

    public class InputField : UIBehaviour
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }

    /// <summary>
    /// A click opens the list, Hide closes it.
    /// </summary>
    public class Dropdown : UIBehaviour, IPointerClickHandler
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        private int m_Value;
        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        public bool IsExpanded { get; private set; }

        public int value
        {
            get => m_Value;
            set
            {
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData) => IsExpanded = true;
        public void Hide() => IsExpanded = false;
    }

    /// <summary>
    /// Scales the canvas it sits on, so that canvas units times scaleFactor are screen pixels.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public float scaleFactor
        {
            get => transform.localScale.x;
            set => transform.localScale = new Vector3(value, value, 1);
        }
    }

    public enum CanvasUpdate { Prelayout, Layout, PostLayout }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        void LayoutComplete();
        void GraphicUpdateComplete();
    }

    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
    }

    public interface ILayoutGroup
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public static class CanvasUpdateRegistry
    {
        private static readonly List<ICanvasElement> queue = new List<ICanvasElement>();
        private static bool rebuilding;

        public static void RegisterCanvasElementForLayoutRebuild(ICanvasElement element)
        {
            if (!queue.Contains(element)) queue.Add(element);
        }

        public static void UnRegisterCanvasElementForRebuild(ICanvasElement element) => queue.Remove(element);
        public static bool IsRebuildingLayout() => rebuilding;

        internal static void PerformUpdate()
        {
            if (rebuilding) return;
            rebuilding = true;
            var elements = queue.ToArray();
            queue.Clear();
            // Elements never get Rebuild with CanvasUpdate.Layout and GraphicUpdateComplete is
            // never called, unlike Unity, which runs all three phases on each element and then a
            // graphic pass; here the marked layouts run between Prelayout and PostLayout instead.
            foreach (var e in elements) e.Rebuild(CanvasUpdate.Prelayout);
            LayoutRebuilder.RebuildMarked();
            foreach (var e in elements) e.Rebuild(CanvasUpdate.PostLayout);
            foreach (var e in elements) e.LayoutComplete();
            rebuilding = false;
        }
    }

    public static class LayoutRebuilder
    {
        private static readonly List<RectTransform> marked = new List<RectTransform>();

        /// <summary>
        /// The given rect is marked as it is; Unity climbs to the topmost parent that holds a
        /// layout group and rebuilds from there.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (!marked.Contains(rect)) marked.Add(rect);
        }

        /// <summary>
        /// The layout pass on the rect's own components: horizontal input and layout, then
        /// vertical.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform rect)
        {
            // Only this object's own components are visited; Unity walks the whole subtree for
            // each axis, gathering input from the children upward and setting layout from the root
            // down.
            foreach (var c in rect.gameObject.Components)
                if (c is ILayoutElement e) e.CalculateLayoutInputHorizontal();
            foreach (var c in rect.gameObject.Components)
                if (c is ILayoutGroup g) g.SetLayoutHorizontal();
            foreach (var c in rect.gameObject.Components)
                if (c is ILayoutElement e) e.CalculateLayoutInputVertical();
            foreach (var c in rect.gameObject.Components)
                if (c is ILayoutGroup g) g.SetLayoutVertical();
        }

        internal static void RebuildMarked()
        {
            var rects = marked.ToArray();
            marked.Clear();
            foreach (var r in rects)
                if (r.gameObject.activeInHierarchy) ForceRebuildLayoutImmediate(r);
        }
    }
}
