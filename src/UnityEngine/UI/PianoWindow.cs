/*
 * A piano-roll editor window that scrolls its content like a scroll view and turns mouse input
 * into edits of notes, pitch and byte parameter curves. OnPointerDown uses the press height to
 * pick a region: above Title is the piano roll, below Title but above this object's transform y is
 * the parameter area, and lower still is the wave strip. It records the start sample and gesture
 * flags for that region. OnDrag and LateUpdate apply the gesture every frame, and OnPointerUp
 * commits it, building undo handles from originals captured during the drag. While no button is
 * held, LateUpdate instead hit-tests notes and curve handles, setting the hover fields the next
 * press reads. Canvas and layout callbacks keep m_ViewBounds and m_ContentBounds current, and
 * every scroll path moves content through SetContentAnchoredPosition.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Serialization;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using VocalSharp;
using static VocalSharp.NoteTrackWaveRender;
using System.Linq;

namespace UnityEngine.UI
{
    /// <summary>
    /// [ExecuteAlways] runs LateUpdate and the canvas callbacks in edit mode too. For that case
    /// hScrollingNeeded and vScrollingNeeded return true when the application is not playing, so
    /// scrollbars stay shown and laid out while the scene is edited.
    /// </summary>
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))]
    [SelectionBase]
    [DisallowMultipleComponent]
    public class PianoWindow : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler, ICanvasElement, ILayoutElement, ILayoutGroup, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Rules for keeping content over the view. Unrestricted makes InternalCalculateOffset
        /// return zero, so content can go anywhere. Elastic lets middle drags overshoot with
        /// RubberDelta resistance, and LateUpdate springs content back. Clamped adds the correction
        /// at once, in OnScroll, LateUpdate and UpdateBounds.
        /// </summary>
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        /// <summary>
        /// Permanent ties a scrollbar's visibility to whether its axis is enabled. Both AutoHide
        /// values show it only when scrolling is needed on that axis. AutoHideAndExpandViewport
        /// also lets SetLayoutHorizontal shrink the viewport to make room, but UpdateCachedData
        /// allows that only when viewport and scrollbars are children of this object.
        /// </summary>
        public enum ScrollbarVisibility
        {
            Permanent,
            AutoHide,
            AutoHideAndExpandViewport
        }

        /// <summary>
        /// Serializable so listeners can be set in the inspector. LateUpdate invokes it with
        /// normalizedPosition on any frame where bounds or content position changed since the last
        /// snapshot.
        /// </summary>
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        /// <summary>
        /// Source of nearly all editing state: conversions between mouse, piano x and position,
        /// modifier flags, the edited track and project, the note selection and preview objects. It
        /// is dereferenced without checks in every input handler, so it must be assigned before any
        /// input arrives.
        /// </summary>
        public VocalSharp.VSEditor VSEditor;
        [SerializeField]
        private RectTransform m_Content;
        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        /// <summary>
        /// When false, SetContentAnchoredPosition keeps the content's current x whatever position
        /// it is given, and InternalCalculateOffset computes no horizontal correction.
        /// </summary>
        [SerializeField] private bool m_Horizontal = true;
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }

        /// <summary>
        /// When false, the y counterpart of the horizontal rule applies: content y is kept and no
        /// vertical correction is computed.
        /// </summary>
        [SerializeField] private bool m_Vertical = true;
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }

        /// <summary>
        /// Smooth time passed to Mathf.SmoothDamp when Elastic content is out of bounds; larger
        /// values give a slower spring. LateUpdate triples it on a frame where a wheel event
        /// arrived.
        /// </summary>
        [SerializeField] private float m_Elasticity = 0.1f;
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }

        /// <summary>
        /// With inertia on, content keeps moving after a middle drag ends, and the velocity decays
        /// by m_DecelerationRate. With it off and no elastic correction due, LateUpdate zeroes
        /// velocity.
        /// </summary>
        [SerializeField] private bool m_Inertia = true;
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }

        /// <summary>
        /// LateUpdate multiplies velocity by this rate raised to the frame time, so it is the share
        /// of speed left after one second. With 0.135 a speed of 1000 drops to about 135 after a
        /// second.
        /// </summary>
        [SerializeField] private float m_DecelerationRate = 0.135f; // Only used when inertia is enabled
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }

        /// <summary>
        /// Multiplies the wheel delta after OnScrollCall has rewritten it, so it scales every
        /// wheel-driven pan. Zoom and quantification steps zero their component first and are not
        /// affected.
        /// </summary>
        [SerializeField] private float m_ScrollSensitivity = 1.0f;
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }

        [SerializeField]
        private RectTransform m_Viewport;
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; SetDirtyCaching(); } }

        /// <summary>
        /// Only one scrollbar is listened to at a time. The setter removes
        /// SetHorizontalNormalizedPosition from the old bar before adding it to the new one, and
        /// OnEnable and OnDisable add and remove the same delegate.
        /// </summary>
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        public Scrollbar horizontalScrollbar
        {
            get
            {
                return m_HorizontalScrollbar;
            }
            set
            {
                if (m_HorizontalScrollbar)
                    m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
                m_HorizontalScrollbar = value;
                if (m_HorizontalScrollbar)
                    m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
                SetDirtyCaching();
            }
        }

        /// <summary>
        /// Same listener handover as the horizontal bar, using SetVerticalNormalizedPosition.
        /// SetDirtyCaching then re-registers for a rebuild so the cached scrollbar rect and width
        /// are refreshed.
        /// </summary>
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        public Scrollbar verticalScrollbar
        {
            get
            {
                return m_VerticalScrollbar;
            }
            set
            {
                if (m_VerticalScrollbar)
                    m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
                m_VerticalScrollbar = value;
                if (m_VerticalScrollbar)
                    m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
                SetDirtyCaching();
            }
        }

        /// <summary>
        /// Read by UpdateCachedData to decide expand mode and by UpdateScrollbarVisibility each
        /// frame; the setters call SetDirtyCaching because expand mode is cached.
        /// </summary>
        [SerializeField] private ScrollbarVisibility m_HorizontalScrollbarVisibility;
        public ScrollbarVisibility horizontalScrollbarVisibility { get { return m_HorizontalScrollbarVisibility; } set { m_HorizontalScrollbarVisibility = value; SetDirtyCaching(); } }

        [SerializeField] private ScrollbarVisibility m_VerticalScrollbarVisibility;
        public ScrollbarVisibility verticalScrollbarVisibility { get { return m_VerticalScrollbarVisibility; } set { m_VerticalScrollbarVisibility = value; SetDirtyCaching(); } }

        /// <summary>
        /// Gap between viewport and scrollbar that SetLayoutHorizontal and UpdateScrollbarLayout
        /// add to the scrollbar size when insetting. The setters only mark layout dirty, because
        /// nothing cached depends on these values.
        /// </summary>
        [SerializeField] private float m_HorizontalScrollbarSpacing;
        public float horizontalScrollbarSpacing { get { return m_HorizontalScrollbarSpacing; } set { m_HorizontalScrollbarSpacing = value; SetDirty(); } }

        [SerializeField] private float m_VerticalScrollbarSpacing;
        public float verticalScrollbarSpacing { get { return m_VerticalScrollbarSpacing; } set { m_VerticalScrollbarSpacing = value; SetDirty(); } }

        [Space(6)]

        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>
        /// Cursor in viewRect local space at the start of a middle drag, or at the last
        /// middle-button wheel zoom. OnDrag subtracts it from the current local cursor to get the
        /// pan distance.
        /// </summary>
        private Vector2 m_PointerStartLocalCursor = Vector2.zero;
        /// <summary>
        /// Content anchoredPosition captured together with the start cursor. OnDrag adds the pan
        /// distance to it, so each drag event sets an absolute position rather than adding up
        /// increments.
        /// </summary>
        protected Vector2 m_ContentStartPosition = Vector2.zero;

        private RectTransform m_ViewRect;

        /// <summary>
        /// Lazily resolves to m_Viewport, or to this object's own RectTransform when no viewport is
        /// set. The result is cached until SetDirtyCaching clears it.
        /// </summary>
        protected RectTransform viewRect
        {
            get
            {
                if (m_ViewRect == null)
                    m_ViewRect = m_Viewport;
                if (m_ViewRect == null)
                    m_ViewRect = (RectTransform)transform;
                return m_ViewRect;
            }
        }

        /// <summary>
        /// Content rectangle in viewRect local space, padded by UpdateBounds to at least the view
        /// size. Offsets, scrollbar sizes and normalized positions all compare it with
        /// m_ViewBounds.
        /// </summary>
        protected Bounds m_ContentBounds;
        /// <summary>
        /// The view's own rect in its local space, centred on rect.center, rebuilt by UpdateBounds
        /// and the layout methods.
        /// </summary>
        private Bounds m_ViewBounds;

        /// <summary>
        /// Scroll speed in content units per second, used for inertia and elastic spring-back.
        /// StopMovement, OnDisable and a left OnInitializePotentialDrag zero it, and
        /// SetNormalizedPosition zeroes the axis it changes.
        /// </summary>
        private Vector2 m_Velocity;
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        /// <summary>
        /// True only during a middle-button drag, from OnBeginDrag to OnEndDrag or OnDisable. While
        /// set, LateUpdate skips spring and inertia and instead estimates velocity from how far the
        /// content moved.
        /// </summary>
        private bool m_Dragging;

        /// <summary>
        /// Snapshot written by UpdatePrevData. LateUpdate compares against it to decide whether to
        /// refresh scrollbars and fire onValueChanged, and uses m_PrevPosition for drag velocity.
        /// </summary>
        private Vector2 m_PrevPosition = Vector2.zero;
        private Bounds m_PrevContentBounds;
        private Bounds m_PrevViewBounds;
        [NonSerialized]
        private bool m_HasRebuiltLayout = false;

        /// <summary>
        /// Cached by UpdateCachedData during Prelayout and read by SetLayoutHorizontal and
        /// UpdateScrollbarLayout. The expand flags say whether each scrollbar may inset the
        /// viewport; the sizes are the scrollbar thickness used as the inset.
        /// </summary>
        private bool m_HSliderExpand;
        private bool m_VSliderExpand;
        private float m_HSliderHeight;
        private float m_VSliderWidth;

        [NonSerialized] private RectTransform m_Rect;
        /// <summary>
        /// Lazily cached RectTransform of this object; RequireComponent ensures GetComponent finds
        /// one.
        /// </summary>
        private RectTransform rectTransform
        {
            get
            {
                if (m_Rect == null)
                    m_Rect = GetComponent<RectTransform>();
                return m_Rect;
            }
        }

        /// <summary>
        /// RectTransforms of the assigned scrollbars, refreshed by UpdateCachedData and null when
        /// no scrollbar is assigned.
        /// </summary>
        private RectTransform m_HorizontalScrollbarRect;
        private RectTransform m_VerticalScrollbarRect;

        /// <summary>
        /// Reused four-entry buffer for GetWorldCorners, so GetBounds does not allocate a new array
        /// on every call.
        /// </summary>
        private readonly Vector3[] m_Corners = new Vector3[4];

        /// <summary>
        /// Records the viewport and scrollbar properties this component drives so the inspector
        /// shows them as driven. It is cleared at the start of SetLayoutHorizontal and in
        /// OnDisable.
        /// </summary>
        private DrivenRectTransformTracker m_Tracker;



        /// <summary>
        /// Long curve handle under the cursor in the wave strip, found in LateUpdate by hit-testing
        /// NoteTrackWaveRender.CURLongs; null when none is hit. Static, so every instance and other
        /// code see the same value.
        /// </summary>
        public static CURMove CURLong;
        /// <summary>
        /// Short point handle under the cursor, searched only when no long handle matched. OnScroll
        /// changes its y, OnDrag its x, and a right press deletes it.
        /// </summary>
        public static CURPointMove CURShort;
        /// <summary>
        /// Index of the curve point being dragged in the HoverSyllable list picked by CURType. The
        /// press searches stop at 0 without testing it, so 0 means no interior point was hit, and
        /// OnDrag then skips the CUR edit.
        /// </summary>
        public static int CURIndex;
        /// <summary>
        /// Syllable whose curve section lies under the cursor, taken in LateUpdate from the last
        /// CURLongs entry at or left of the cursor. It is also set when the cursor is in the
        /// parameter area, where the CUR point editing happens.
        /// </summary>
        public static Syllable HoverSyllable;
        /// <summary>
        /// Picks which list of HoverSyllable (points, tailPoints or headPoints) CUR presses and
        /// drags work on, set together with HoverSyllable.
        /// </summary>
        public static CURType CURType;

        /// <summary>
        /// Real time of the last qualifying press; a new press less than 0.5 s later counts as a
        /// double click for lyric input, point insertion or point removal. The starting -0.5 can
        /// never pass that test, because realtimeSinceStartup is not negative.
        /// </summary>
        private float LastClickNoteTime = -0.5f;

        /// <summary>
        /// Set in OnBeginDrag when a left drag starts on a note. LateUpdate moves the preview
        /// copies while it is set, and OnPointerUp applies DeltaPos and DeltaPitch to the real
        /// notes.
        /// </summary>
        private bool NoteMoving;

        /// <summary>
        /// Note body under the cursor from the last hover pass. It is cleared at the start of every
        /// pass, and presses read it as it was just before the button went down.
        /// </summary>
        private Note HoverNote;

        /// <summary>
        /// Note whose right or left edge is within the grab zone; the hover pass clears both each
        /// frame. A left press on one of them starts the matching stretch gesture.
        /// </summary>
        private Note HeadStretch, TailStretch;
        /// <summary>
        /// Press-time copy of the stretched note; the stretch code reads pos and duration from it.
        /// </summary>
        private NoteView TempNote;
        /// <summary>
        /// Display component of HoverNote, whose Back colour is switched when selection changes on
        /// press.
        /// </summary>
        private NoteSelf HoverNoteSelf;

        /// <summary>
        /// Button state set in OnPointerDown and cleared in OnPointerUp. Static, so other code can
        /// read it. While left or right is held, LateUpdate skips hover detection and runs the
        /// gesture updates, and IsPencil ignores writes.
        /// </summary>
        public static bool LeftIsDown, RightIsDown, MiddleIsDown;

        /// <summary>
        /// True from a left press on empty piano space until release. LateUpdate resizes
        /// VSEditor.NewNote and its preview each frame, and OnPointerUp inserts it if its duration
        /// is not zero.
        /// </summary>
        public bool NewNoting;

        /// <summary>
        /// DownPos and DownPitchIndex are the position and key row at press. DeltaPos and
        /// DeltaPitch are recomputed from them every frame and applied on release, so they always
        /// measure from the press, not the last frame.
        /// </summary>
        private int DownPos, DownPitchIndex, DeltaPos, DeltaPitch;

        /// <summary>
        /// Gesture flags. The stretch flags are set on a left press over a note edge; IsSelecting
        /// is set by OnBeginDrag for a right drag on empty space. OnPointerUp clears each of them.
        /// </summary>
        private bool TailStretching, HeadStretching, IsSelecting;

        /// <summary>
        /// Copies of VSEditor.SelectedNotes made when a note drag begins, in the same order.
        /// LateUpdate pairs both lists by index, so their counts must match until OnPointerUp
        /// clears this one.
        /// </summary>
        public List<NoteView> PreviewNotes = new List<NoteView>();

        /// <summary>
        /// True on a frame where a wheel event arrived; LateUpdate uses it to triple the elastic
        /// smooth time and clears it at the end of every frame.
        /// </summary>
        private bool m_Scrolling;

        /// <summary>
        /// Region of the current press, set in OnPointerDown and cleared at the end of every
        /// OnPointerUp. A left press sets DownOnParameter only in pencil mode; a right press in
        /// that area always sets it.
        /// </summary>
        private bool DownOnParameter, DownOnWave;

        /// <summary>
        /// Sample whose Connect handle OnSampleChooseChange and OnSymbolInputEnd rewrite; both read
        /// it without a null check.
        /// </summary>
        public Sample EditSample;
        /// <summary>
        /// Dropdown whose selected option text is passed to GetSymbolIndex by OnSampleChooseChange.
        /// </summary>
        public Dropdown SampleChoose;
        public RectTransform SampleList;
        /// <summary>
        /// Text field read by OnSymbolInputEnd, which also hides it.
        /// </summary>
        public InputField SymbolInput;
        /// <summary>
        /// When false, OnSampleChooseChange does nothing.
        /// </summary>
        public bool isSampleUser = true;

        /// <summary>
        /// Index in Anchor.Anchors of the anchor being dragged in anchor mode. Each drag event
        /// removes that entry, inserts the cursor point and keeps the index InsertAnchor returns.
        /// </summary>
        private int DragAnchorIndex;

        /// <summary>
        /// Pitch anchors placed by left presses in anchor mode and applied to PIT by
        /// OnAnchorSubmit.
        /// </summary>
        public Anchor Anchor;

        /// <summary>
        /// Toggle behind IsPencil: on means pencil drawing, off means anchor mode for pitch and no
        /// left-button parameter editing.
        /// </summary>
        [SerializeField] private Toggle isPencil;
        public bool isPIT;
        /// <summary>
        /// Label that OnDrawModeChange sets to the text for the current mode.
        /// </summary>
        public Text DrawMode;

        /// <summary>
        /// Parameter views. Input code checks their isEdit flags in a fixed order and acts on the
        /// first one that is set, so with several set only the earliest in that order is edited.
        /// </summary>
        public PIT PIT;
        public XSY XSY;
        public DYN DYN;
        public STR STR;
        public BRI BRI;
        public VOC VOC;
        public BRE BRE;
        public CUR CUR;
        public GEN GEN;
        public GWL GWL;
        public ToggleGroup Parameter;

        private float LeftDrawPos, RightDrawPos, DownParameterPos, DownPitch, DownR;

        /// <summary>
        /// ParameterWindow and Title are re-anchored by OnTitleMove to the fraction of
        /// ParameterArea's height that Title sits at.
        /// </summary>
        public RectTransform ParameterWindow;
        public RectTransform ParameterArea;
        /// <summary>
        /// Title's screen y divides input regions: presses above it act on the piano roll, presses
        /// below it on the parameter area or the wave strip.
        /// </summary>
        public RectTransform Title;
        /// <summary>
        /// Header texts filled by SetParameterText and, for DefaultValue, by the
        /// DefaultParameterOffset preview.
        /// </summary>
        public Text ParameterName, ParameterInfo, DefaultValue;
        /// <summary>
        /// Edit is shown only while GEN is in edit mode; OnEidtOpen shows GENEditor under the same
        /// condition.
        /// </summary>
        public GameObject Edit, GENEditor;
        /// <summary>
        /// Offset last set through DefaultParameterOffset; OnValueSubmit applies the same value to
        /// the default.
        /// </summary>
        float offset;
        /// <summary>
        /// Snapshot of the whole active byte curve, taken by OnValueGet. The offset preview and
        /// submit recompute each cell from it, so repeated offsets do not add up, and it must hold
        /// at least as many entries as the curve.
        /// </summary>
        byte[] origin;

        /// <summary>
        /// Original values of the cells touched by the current byte-curve drag, in cell order
        /// starting at ceil(LeftDrawPos). OnPointerUp hands a clone to the undo handle and clears
        /// the list.
        /// </summary>
        List<byte> originBytes = new List<byte>();
        /// <summary>
        /// Pitch counterpart of originBytes for PIT drags, also starting at ceil(LeftDrawPos).
        /// </summary>
        List<short> originShorts = new List<short>();

        /// <summary>
        /// ReferenceAnimator, RefText and FunctionAreaRange are driven by HideOrShowRef; HideRef
        /// holds the state it toggles.
        /// </summary>
        public Animator ReferenceAnimator;
        public Text RefText;
        bool HideRef;
        public RectTransform FunctionAreaRange;

        /// <summary>
        /// Protected, so code outside this class and its subclasses cannot construct it with new;
        /// Unity creates it as a component.
        /// </summary>
        protected PianoWindow()
        { }
        /// <summary>
        /// Called by CanvasUpdateRegistry. Prelayout refreshes cached scrollbar data before layout
        /// reads it. PostLayout, once content is sized, measures bounds, syncs scrollbars with no
        /// offset and snapshots the prev data so LateUpdate does not report a change that was only
        /// layout.
        /// </summary>
        public virtual void Rebuild(CanvasUpdate executing)
        {
            if (executing == CanvasUpdate.Prelayout)
            {
                UpdateCachedData();
            }


            // See how large the content is
            if (executing == CanvasUpdate.PostLayout)
            {
                UpdateBounds();
                UpdateScrollbars(Vector2.zero);
                UpdatePrevData();

                // From now on EnsureLayoutHasRebuilt no longer forces canvas updates.
                m_HasRebuiltLayout = true;
            }
        }

        /// <summary>
        /// Required by ICanvasElement; nothing is needed after layout or graphic updates.
        /// </summary>
        public virtual void LayoutComplete()
        { }

        public virtual void GraphicUpdateComplete()
        { }

        /// <summary>
        /// Reads the scrollbar transforms and settings that layout needs, during Prelayout, so
        /// SetLayoutHorizontal and UpdateScrollbarLayout see values from this rebuild.
        /// </summary>
        private void UpdateCachedData()
        {
            Transform transform = this.transform;
            m_HorizontalScrollbarRect = m_HorizontalScrollbar == null ? null : m_HorizontalScrollbar.transform as RectTransform;
            m_VerticalScrollbarRect = m_VerticalScrollbar == null ? null : m_VerticalScrollbar.transform as RectTransform;

            // These are true if either the elements are children, or they don't exist at all.
            bool viewIsChild = (viewRect.parent == transform);
            bool hScrollbarIsChild = (!m_HorizontalScrollbarRect || m_HorizontalScrollbarRect.parent == transform);
            bool vScrollbarIsChild = (!m_VerticalScrollbarRect || m_VerticalScrollbarRect.parent == transform);
            bool allAreChildren = (viewIsChild && hScrollbarIsChild && vScrollbarIsChild);

            // Expand mode needs the scrollbar to exist and all three objects to share this parent,
            // because SetLayoutHorizontal stretches viewRect to full anchors and insets it by the
            // sizes cached below.
            m_HSliderExpand = allAreChildren && m_HorizontalScrollbarRect && horizontalScrollbarVisibility == ScrollbarVisibility.AutoHideAndExpandViewport;
            m_VSliderExpand = allAreChildren && m_VerticalScrollbarRect && verticalScrollbarVisibility == ScrollbarVisibility.AutoHideAndExpandViewport;
            // A missing scrollbar counts as 0 thick, so it adds no inset.
            m_HSliderHeight = (m_HorizontalScrollbarRect == null ? 0 : m_HorizontalScrollbarRect.rect.height);
            m_VSliderWidth = (m_VerticalScrollbarRect == null ? 0 : m_VerticalScrollbarRect.rect.width);
        }

        /// <summary>
        /// Reattaches the scrollbar listeners removed in OnDisable and registers for a layout
        /// rebuild, so bounds are measured again. SetDirty marks layout only while IsActive, that
        /// is, with content assigned.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            if (m_HorizontalScrollbar)
                m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar)
                m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);

            CanvasUpdateRegistry.RegisterCanvasElementForLayoutRebuild(this);
            SetDirty();
        }

        /// <summary>
        /// Unregisters first so no Rebuild runs on a disabled object, then removes listeners and
        /// resets drag, scroll, velocity and m_HasRebuiltLayout so re-enabling starts clean and
        /// forces a fresh layout. Clearing the tracker returns the driven properties, and marking
        /// layout dirty lets the parent lay out without this group.
        /// </summary>
        protected override void OnDisable()
        {
            CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this);

            if (m_HorizontalScrollbar)
                m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar)
                m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);

            m_Dragging = false;
            m_Scrolling = false;
            m_HasRebuiltLayout = false;
            m_Tracker.Clear();
            m_Velocity = Vector2.zero;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        /// <summary>
        /// Adds the content check to the base test, so every handler that calls it ignores input
        /// until content is assigned.
        /// </summary>
        public override bool IsActive()
        {
            return base.IsActive() && m_Content != null;
        }

        /// <summary>
        /// Forces a canvas update only before the first PostLayout rebuild, and never while a
        /// layout rebuild is already running, so it is not re-entered from inside one.
        /// </summary>
        private void EnsureLayoutHasRebuilt()
        {
            if (!m_HasRebuiltLayout && !CanvasUpdateRegistry.IsRebuildingLayout())
                Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// Stops inertia and spring motion; the next LateUpdate still applies an elastic correction
        /// if content is out of bounds.
        /// </summary>
        public virtual void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        /// <summary>
        /// Runs the scroll action mapped to a modifier name in VSEditor.ScrollMatch and rewrites
        /// delta in place, so the caller moves the content only by the part left over. Each action
        /// zeroes at least one component.
        /// </summary>
        void OnScrollCall(string match, ref Vector2 delta)
        {
            switch (VSEditor.ScrollMatch[match])
            {
                case VSEditor.ScrollType.Scale:
                    // Each wheel step multiplies the horizontal scale by 1.25 or divides by it,
                    // depending on direction, because the caller has already negated y: a wheel
                    // delta of 1 arrives as -1 and gives a factor of 1.25. Zeroing y stops the
                    // step from also panning.
                    VSEditor.PianoScaleX *= Mathf.Pow(1.25f, -delta.y);
                    delta.y = 0;
                    break;

                case VSEditor.ScrollType.Horizontalmove:
                    // A mostly vertical wheel becomes horizontal motion five times as large with
                    // the sign reversed, for example y -1 gives x 5. A mostly horizontal delta
                    // keeps its own x. Either way the vertical part is dropped.
                    if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
                    {
                        delta.x = delta.y * -5f;
                    }

                    delta.y = 0;
                    break;

                case VSEditor.ScrollType.VerticalMove:
                    // A mostly horizontal wheel is moved onto y unchanged, then x is cleared, so
                    // only vertical panning results.
                    if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                    {
                        delta.y = delta.x;
                    }

                    delta.x = 0;
                    break;

                case VSEditor.ScrollType.Quantification:
                    // A delta.y below 0, which is a positive wheel after the caller's negation,
                    // raises the quantification level; any other value, including 0 from a purely
                    // horizontal wheel, lowers it. No panning follows.
                    if (delta.y < 0) VSEditor.IncreasePianoQuantificationLevel();
                    else VSEditor.DecreasePianoQuantificationLevel();
                    delta.y = 0;
                    break;
            }
        }

        /// <summary>
        /// Routes the wheel by cursor height. Below this object's transform y (the wave strip), it
        /// changes the height of a short curve handle, but only while the left button is held over
        /// one; otherwise nothing happens there. Above it, the piano roll zooms, pans or changes
        /// quantification.
        /// </summary>
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive())
                return;

            if (Input.mousePosition.y < transform.position.y)
            {
                if (LeftIsDown && CURShort != null)
                {
                    switch (CURShort.CURType)
                    {
                        case CURType.Self:
                            // The list's first and last y bound the range. The change in DownR
                            // times that span moves the point, and LimitRange keeps it between
                            // them. For example, first y 0, last y 100, sensitivity 0.1 and one
                            // wheel step move the point by 10.
                            float upSelfY = CURShort.Syllable.points[0].y;
                            float downSelfY = CURShort.Syllable.points[CURShort.Syllable.points.Count - 1].y;
                            float newSelfR = DownR + data.scrollDelta.y * CUR.scrollSensitivity;
                            CURShort.Syllable.points[CURShort.index] = new Vector2(CURShort.Syllable.points[CURShort.index].x, VSMath.LimitRange(CURShort.Syllable.points[CURShort.index].y + (newSelfR - DownR) * (downSelfY - upSelfY), upSelfY, downSelfY));
                            // DownR advances so the next wheel event or drag measures from this
                            // value instead of from the press.
                            DownR = newSelfR;
                            break;

                        case CURType.Tail:
                            float upTailY = CURShort.Syllable.tailPoints[0].y;
                            float downTailY = CURShort.Syllable.tailPoints[CURShort.Syllable.tailPoints.Count - 1].y;
                            // Same height adjustment as the body case, on the tail list, bounded
                            // by the tail's first and last y.
                            float newTailR = DownR + data.scrollDelta.y * CUR.scrollSensitivity;
                            CURShort.Syllable.tailPoints[CURShort.index] = new Vector2(CURShort.Syllable.tailPoints[CURShort.index].x, VSMath.LimitRange(CURShort.Syllable.tailPoints[CURShort.index].y + (newTailR - DownR) * (downTailY - upTailY), upTailY, downTailY));
                            DownR = newTailR;
                            break;

                        case CURType.Head:
                            float upHeadY = CURShort.Syllable.headPoints[0].y;
                            float downHeadY = CURShort.Syllable.headPoints[CURShort.Syllable.headPoints.Count - 1].y;
                            // Same height adjustment, on the head list, bounded by the head's
                            // first and last y.
                            float newHeadR = DownR + data.scrollDelta.y * CUR.scrollSensitivity;
                            CURShort.Syllable.headPoints[CURShort.index] = new Vector2(CURShort.Syllable.headPoints[CURShort.index].x, VSMath.LimitRange(CURShort.Syllable.headPoints[CURShort.index].y + (newHeadR - DownR) * (downHeadY - upHeadY), upHeadY, downHeadY));
                            DownR = newHeadR;
                            break;
                    }
                    // As in every curve edit in this class, the syllable's isRendered flag is
                    // cleared before CUR.Draw redraws the curve.
                    CURShort.Syllable.isRendered = false;
                    CUR.Draw();
                    return;
                }
            }
            else
            {
                // Bounds are refreshed first so the Clamped offset below is computed against
                // current layout, not last frame's.
                EnsureLayoutHasRebuilt();
                UpdateBounds();
                Vector2 delta = data.scrollDelta;
                // Down is positive for scroll events, while in UI system up is positive.
                delta.y *= -1;
                // Order of precedence: Alt, then a held middle button, then Ctrl, then Shift, then
                // no modifier. Only one mapping runs per event.
                if (VSEditor.Alt) OnScrollCall("Alt", ref delta);
                else if (Input.GetMouseButton(2))
                {
                    // With the middle button held, the wheel zooms vertically by 1.25 per step
                    // instead. The drag start cursor and content position are captured again, so a
                    // middle drag in progress continues from the zoomed content.
                    VSEditor.PianoScaleY *= Mathf.Pow(1.25f, -delta.y);
                    delta.y = 0;

                    m_PointerStartLocalCursor = Vector2.zero;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, data.position, data.pressEventCamera, out m_PointerStartLocalCursor);
                    m_ContentStartPosition = m_Content.anchoredPosition;
                }
                else if (VSEditor.Ctrl) OnScrollCall("Ctrl", ref delta);
                else if (VSEditor.Shift) OnScrollCall("Shift", ref delta);
                else OnScrollCall("None", ref delta);

                // Only marks the frame; the pan below is applied immediately whatever this
                // returns.
                if (data.IsScrolling())
                    m_Scrolling = true;


                // The pan is the remaining delta times m_ScrollSensitivity. Clamped movement adds
                // back the offset that would leave the view uncovered; Elastic and Unrestricted
                // apply it unchanged, and LateUpdate springs Elastic content back.
                Vector2 position = m_Content.anchoredPosition;
                position += delta * m_ScrollSensitivity;
                if (m_MovementType == MovementType.Clamped)
                    position += CalculateOffset(position - m_Content.anchoredPosition);

                SetContentAnchoredPosition(position);
                UpdateBounds();
            }
        }

        /// <summary>
        /// A left press stops inertia so the content does not drift under a new gesture; other
        /// buttons leave velocity alone.
        /// </summary>
        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            m_Velocity = Vector2.zero;
        }

        /// <summary>
        /// Decides once per drag which gesture applies, using hover state from the last LateUpdate
        /// before the press, since hover detection stops while a button is held.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive())
                return;

            if (eventData.button == PointerEventData.InputButton.Left)
            {
                // A note move needs a hovered note, pitch editing off and a press outside the
                // parameter area. One preview copy is made per selected note, in selection order,
                // which the per-frame preview update relies on.
                if (HoverNote != null && !PIT.isEdit && !DownOnParameter)
                {
                    NoteMoving = true;
                    for (int i = 0; i < VSEditor.SelectedNotes.Count; i++)
                    {
                        PreviewNotes.Add(new NoteView(VSEditor.SelectedNotes[i]));
                    }
                }
            }
            // Captures start cursor and content position for absolute panning in OnDrag;
            // m_Dragging makes LateUpdate sample velocity instead of applying inertia.
            if (eventData.button == PointerEventData.InputButton.Middle)
            {
                UpdateBounds();

                m_PointerStartLocalCursor = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
                m_ContentStartPosition = m_Content.anchoredPosition;

                m_Dragging = true;
            }
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                // A right drag on empty piano space, outside pitch editing, the parameter area and
                // the wave strip, shows the selection box.
                if (HoverNote == null && TailStretch == null && HeadStretch == null && !PIT.isEdit && !DownOnParameter && !DownOnWave)
                {
                    // The selection box object is only shown here; LateUpdate positions and sizes
                    // it each frame while IsSelecting is set.
                    VSEditor.NoteSelect.gameObject.SetActive(true);
                    IsSelecting = true;
                }
            }
        }

        /// <summary>
        /// Only middle drags set m_Dragging, so only they clear it here; left and right gestures
        /// end in OnPointerUp.
        /// </summary>
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Middle)
                return;

            m_Dragging = false;
        }

        /// <summary>
        /// Runs on every pointer move while dragging. A middle drag pans the content. Left and
        /// right drags edit according to where the press landed and which parameter view has isEdit
        /// set. Each event has one button, so at most one branch runs.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive())
                return;

            if (eventData.button == PointerEventData.InputButton.Middle)
            {
                Vector2 localCursor;
                // When the cursor cannot be mapped onto the view plane the content stays put for
                // this event.
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out localCursor))
                    return;

                UpdateBounds();

                // Position is measured from the drag start, so a skipped event loses no movement.
                var pointerDelta = localCursor - m_PointerStartLocalCursor;
                Vector2 position = m_ContentStartPosition + pointerDelta;

                // Offset to get content into place in the view.
                Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
                position += offset;
                // Elastic keeps part of the overshoot: after the full correction, RubberDelta of
                // that correction is taken off again, so content follows the pointer beyond the
                // edge with growing resistance.
                if (m_MovementType == MovementType.Elastic)
                {
                    if (offset.x != 0)
                        position.x = position.x - RubberDelta(offset.x, m_ViewBounds.size.x);
                    if (offset.y != 0)
                        position.y = position.y - RubberDelta(offset.y, m_ViewBounds.size.y);
                }
                SetContentAnchoredPosition(position);
            }
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                // Pencil drawing on a parameter curve. Only the first view with isEdit set is
                // edited, in the order DYN, STR, BRI, VOC, BRE, GEN, CUR, GWL, XSY.
                if (DownOnParameter)
                {
                    if (DYN.isEdit)
                    {
                        // noteX is the cursor in positions and may be fractional; noteR is the
                        // cursor height in the parameter area. Holding Ctrl reuses the previous
                        // DownR, so the stroke is flat.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Ctrl ? DownR : VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        // When the stroke passes left of everything captured so far, the newly
                        // exposed cells from ceil(noteX) up to ceil(LeftDrawPos) are inserted at
                        // the front of originBytes, keeping the list contiguous. For example,
                        // LeftDrawPos 10.4 and noteX 7.2 prepend cells 8, 9 and 10.
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.DYN.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        // Cells exposed on the right are appended. Capture uses the ceiling on
                        // both ends and keeps both edges within 0..VSEditor.Duration, so it
                        // matches the half-open cell ranges the write loops use.
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.DYN.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        // The segment from the previous sample to the cursor is filled by
                        // interpolating between DownR and noteR, both scaled by 255 before the
                        // byte cast. Cells in [ceil(from), ceil(to)) are written, so consecutive
                        // segments never write the same cell twice. From 3.2 to 6.5, cells 4, 5
                        // and 6 get t of about 0.24, 0.55 and 0.85.
                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            float y1 = DownR * 255;
                            float y2 = noteR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.DYN[i] = (byte)VSMath.LineLerp(y1, y2, (i - DownParameterPos) / deltaNote);
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            // Moving left writes [ceil(noteX), ceil(DownParameterPos)) with the
                            // endpoints swapped so t still runs from the cursor side. A move of
                            // exactly zero writes nothing but still updates the sample below.
                            deltaNote = -deltaNote;
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            float y1 = noteR * 255;
                            float y2 = DownR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.DYN[i] = (byte)VSMath.LineLerp(y1, y2, (i - noteX) / deltaNote);
                            }
                        }
                        // The cursor becomes the start of the next segment, so fast pointer
                        // movement still leaves a continuous line.
                        DownParameterPos = noteX;
                        DownR = noteR;

                        // A DYN change also redraws NoteTrackWaveRender, as VOC, BRE and GWL do
                        // below; STR, BRI, GEN and XSY redraw only their own view.
                        DYN.Draw();
                        VSEditor.NoteTrackWaveRender.Draw();
                    }
                    else if (STR.isEdit)
                    {
                        // STR uses the same capture, interpolation and sample update as DYN, on
                        // EditTrack.STR, and redraws only the STR view afterwards.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Ctrl ? DownR : VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.STR.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.STR.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            float y1 = DownR * 255;
                            float y2 = noteR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.STR[i] = (byte)VSMath.LineLerp(y1, y2, (i - DownParameterPos) / deltaNote);
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            deltaNote = -deltaNote;
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            float y1 = noteR * 255;
                            float y2 = DownR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.STR[i] = (byte)VSMath.LineLerp(y1, y2, (i - noteX) / deltaNote);
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        STR.Draw();
                    }
                    else if (BRI.isEdit)
                    {
                        // BRI is drawn with the same algorithm on EditTrack.BRI; only the BRI view
                        // is redrawn.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Ctrl ? DownR : VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.BRI.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.BRI.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            float y1 = DownR * 255;
                            float y2 = noteR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.BRI[i] = (byte)VSMath.LineLerp(y1, y2, (i - DownParameterPos) / deltaNote);
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            deltaNote = -deltaNote;
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            float y1 = noteR * 255;
                            float y2 = DownR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.BRI[i] = (byte)VSMath.LineLerp(y1, y2, (i - noteX) / deltaNote);
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        BRI.Draw();
                    }
                    else if (VOC.isEdit)
                    {
                        // VOC is drawn with the same algorithm on EditTrack.VOC and, like DYN,
                        // also redraws NoteTrackWaveRender.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Ctrl ? DownR : VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.VOC.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.VOC.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            float y1 = DownR * 255;
                            float y2 = noteR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.VOC[i] = (byte)VSMath.LineLerp(y1, y2, (i - DownParameterPos) / deltaNote);
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            deltaNote = -deltaNote;
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            float y1 = noteR * 255;
                            float y2 = DownR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.VOC[i] = (byte)VSMath.LineLerp(y1, y2, (i - noteX) / deltaNote);
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        VOC.Draw();
                        VSEditor.NoteTrackWaveRender.Draw();
                    }
                    else if (BRE.isEdit)
                    {
                        // BRE follows the same capture and interpolation on EditTrack.BRE, and
                        // refreshes both its view and NoteTrackWaveRender.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Ctrl ? DownR : VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.BRE.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.BRE.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            float y1 = DownR * 255;
                            float y2 = noteR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.BRE[i] = (byte)VSMath.LineLerp(y1, y2, (i - DownParameterPos) / deltaNote);
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            deltaNote = -deltaNote;
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            float y1 = noteR * 255;
                            float y2 = DownR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.BRE[i] = (byte)VSMath.LineLerp(y1, y2, (i - noteX) / deltaNote);
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        BRE.Draw();
                        VSEditor.NoteTrackWaveRender.Draw();
                    }
                    else if (GEN.isEdit)
                    {
                        // GEN follows the same algorithm on EditTrack.GEN and redraws only the GEN
                        // view.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Ctrl ? DownR : VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.GEN.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.GEN.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            float y1 = DownR * 255;
                            float y2 = noteR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.GEN[i] = (byte)VSMath.LineLerp(y1, y2, (i - DownParameterPos) / deltaNote);
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            deltaNote = -deltaNote;
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            float y1 = noteR * 255;
                            float y2 = DownR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.GEN[i] = (byte)VSMath.LineLerp(y1, y2, (i - noteX) / deltaNote);
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        GEN.Draw();
                    }
                    else if (CUR.isEdit)
                    {
                        // Drags the interior point chosen at press. CURIndex 0 means the press hit
                        // no point, so nothing moves. The press search starts at Count-2, so
                        // CURIndex+1 exists as the right neighbour.
                        if (CURIndex != 0)
                        {
                            switch (CURType)
                            {
                                case CURType.Self:
                                    // x moves by the cursor's change and stays between its
                                    // neighbours, keeping the list ordered. y moves by the change
                                    // in parameter height times the span between the first and
                                    // last y and stays within them. Shift freezes x and Ctrl
                                    // freezes y by reusing the previous sample.
                                    float leftSelfBound = HoverSyllable.points[CURIndex - 1].x;
                                    float rightSelfBound = HoverSyllable.points[CURIndex + 1].x;
                                    float upSelfY = HoverSyllable.points[0].y;
                                    float downSelfY = HoverSyllable.points[HoverSyllable.points.Count - 1].y;
                                    float newSelfX = VSEditor.Shift ? DownParameterPos : VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    float newSelfR = VSEditor.Ctrl ? DownR : VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                                    HoverSyllable.points[CURIndex] = new Vector2(VSMath.LimitRange(HoverSyllable.points[CURIndex].x + newSelfX - DownParameterPos, leftSelfBound, rightSelfBound), VSMath.LimitRange(HoverSyllable.points[CURIndex].y + (newSelfR - DownR) * (downSelfY - upSelfY), upSelfY, downSelfY));
                                    DownParameterPos = newSelfX;
                                    DownR = newSelfR;
                                    break;

                                case CURType.Tail:
                                    // Same point drag as the body case, on the tail list, with
                                    // neighbours and y range taken from tailPoints.
                                    float leftTailBound = HoverSyllable.tailPoints[CURIndex - 1].x;
                                    float rightTailBound = HoverSyllable.tailPoints[CURIndex + 1].x;
                                    float upTailY = HoverSyllable.tailPoints[0].y;
                                    float downTailY = HoverSyllable.tailPoints[HoverSyllable.tailPoints.Count - 1].y;
                                    float newTailX = VSEditor.Shift ? DownParameterPos : VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    float newTailR = VSEditor.Ctrl ? DownR : VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                                    HoverSyllable.tailPoints[CURIndex] = new Vector2(VSMath.LimitRange(HoverSyllable.tailPoints[CURIndex].x + newTailX - DownParameterPos, leftTailBound, rightTailBound), VSMath.LimitRange(HoverSyllable.tailPoints[CURIndex].y + (newTailR - DownR) * (downTailY - upTailY), upTailY, downTailY));
                                    DownParameterPos = newTailX;
                                    DownR = newTailR;
                                    break;

                                case CURType.Head:
                                    Debug.Log(HoverSyllable);
                                    // Same point drag again, on headPoints.
                                    float leftHeadBound = HoverSyllable.headPoints[CURIndex - 1].x;
                                    float rightHeadBound = HoverSyllable.headPoints[CURIndex + 1].x;
                                    float upHeadY = HoverSyllable.headPoints[0].y;
                                    float downHeadY = HoverSyllable.headPoints[HoverSyllable.headPoints.Count - 1].y;
                                    float newHeadX = VSEditor.Shift ? DownParameterPos : VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    float newHeadR = VSEditor.Ctrl ? DownR : VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                                    HoverSyllable.headPoints[CURIndex] = new Vector2(VSMath.LimitRange(HoverSyllable.headPoints[CURIndex].x + newHeadX - DownParameterPos, leftHeadBound, rightHeadBound), VSMath.LimitRange(HoverSyllable.headPoints[CURIndex].y + (newHeadR - DownR) * (downHeadY - upHeadY), upHeadY, downHeadY));
                                    DownParameterPos = newHeadX;
                                    DownR = newHeadR;
                                    break;
                            }
                            // Each drag event clears isRendered and redraws the curve so the moved
                            // point shows immediately.
                            HoverSyllable.isRendered = false;
                            CUR.Draw();
                        }
                    }
                    else if (GWL.isEdit)
                    {
                        // GWL is drawn with the same capture and interpolation on EditTrack.GWL
                        // and also redraws NoteTrackWaveRender.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Ctrl ? DownR : VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.GWL.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.GWL.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            float y1 = DownR * 255;
                            float y2 = noteR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.GWL[i] = (byte)VSMath.LineLerp(y1, y2, (i - DownParameterPos) / deltaNote);
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            deltaNote = -deltaNote;
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            float y1 = noteR * 255;
                            float y2 = DownR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.GWL[i] = (byte)VSMath.LineLerp(y1, y2, (i - noteX) / deltaNote);
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        GWL.Draw();
                        VSEditor.NoteTrackWaveRender.Draw();
                    }
                    else if (XSY.isEdit)
                    {
                        // XSY is drawn with the same algorithm on EditTrack.XSY; only the XSY view
                        // is redrawn.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Ctrl ? DownR : VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.XSY.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.XSY.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            float y1 = DownR * 255;
                            float y2 = noteR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.XSY[i] = (byte)VSMath.LineLerp(y1, y2, (i - DownParameterPos) / deltaNote);
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            deltaNote = -deltaNote;
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            float y1 = noteR * 255;
                            float y2 = DownR * 255;
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.XSY[i] = (byte)VSMath.LineLerp(y1, y2, (i - noteX) / deltaNote);
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        XSY.Draw();
                    }
                }
                else if (DownOnWave)
                {
                    // Wave-strip drags act on the handle found by the last hover pass: a long
                    // handle moves syllable boundaries, a short handle moves one point's x.
                    if (VSEditor.NoteTrackWaveRender.isEdit)
                    {
                        if (CURLong != null)
                        {
                            // No left syllable means the handle starts a run. Head drags the head
                            // start and is capped at the body start. Self drags the body start
                            // between the head start and the body end, then passes the head's
                            // previous start to ReCURHead.
                            if (CURLong.LeftSyllable == null)
                            {
                                if (CURLong.RightSyllable != null)
                                {
                                    switch (CURLong.CURType)
                                    {
                                        case CURType.Head:
                                            float bodyStart = CURLong.RightSyllable.points[0].x;
                                            float newHeadPos = Math.Min(VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)), bodyStart);
                                            CURLong.RightSyllable.ReCURHead(newHeadPos);
                                            CUR.Draw();
                                            break;

                                        case CURType.Self:
                                            float headStart = CURLong.RightSyllable.headPoints[0].x, bodyEnd = CURLong.RightSyllable.points[CURLong.RightSyllable.points.Count - 1].x;
                                            float newPos = VSMath.LimitRange(VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)), headStart, bodyEnd);
                                            CURLong.RightSyllable.ReCURStart(newPos);
                                            CURLong.RightSyllable.ReCURHead(headStart);
                                            CUR.Draw();
                                            XSY.Draw();
                                            break;
                                    }
                                }
                            }
                            else if (CURLong.RightSyllable != null)
                            {
                                // Between two syllables both move to one boundary, limited by the
                                // left body start and the right body end, so the pair stays
                                // joined.
                                float leftBodyStart = CURLong.LeftSyllable.points[0].x, rightBodyEnd = CURLong.RightSyllable.points[CURLong.RightSyllable.points.Count - 1].x;
                                float newPos = VSMath.LimitRange(VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)), leftBodyStart, rightBodyEnd);
                                CURLong.LeftSyllable.ReCUREnd(newPos);
                                CURLong.RightSyllable.ReCURStart(newPos);
                                CUR.Draw();
                                XSY.Draw();
                            }
                            else
                            {
                                // No right syllable means the handle ends a run. Self moves the
                                // body end between body start and tail end, then passes the old
                                // tail end to ReCURTail; Tail drags the tail end and keeps it at
                                // or after the body end.
                                switch (CURLong.CURType)
                                {
                                    case CURType.Self:
                                        float bodyStart = CURLong.LeftSyllable.points[0].x, tailEnd = CURLong.LeftSyllable.tailPoints[CURLong.LeftSyllable.tailPoints.Count - 1].x;
                                        float newPos = VSMath.LimitRange(VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)), bodyStart, tailEnd);
                                        CURLong.LeftSyllable.ReCUREnd(newPos);
                                        CURLong.LeftSyllable.ReCURTail(tailEnd);
                                        CUR.Draw();
                                        XSY.Draw();
                                        break;

                                    case CURType.Tail:
                                        float bodyEnd = CURLong.LeftSyllable.points[CURLong.LeftSyllable.points.Count - 1].x;
                                        float newTailPos = Math.Max(VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)), bodyEnd);
                                        CURLong.LeftSyllable.ReCURTail(newTailPos);
                                        CUR.Draw();
                                        break;
                                }
                            }
                        }
                        else if (CURShort != null)
                        {
                            // Short handles move only along x, bounded by their neighbours; their
                            // y is changed by the wheel in OnScroll. Shift freezes x as in the
                            // parameter-area drag.
                            switch (CURShort.CURType)
                            {
                                case CURType.Self:
                                    float leftSelfBound = CURShort.Syllable.points[CURShort.index - 1].x;
                                    float rightSelfBound = CURShort.Syllable.points[CURShort.index + 1].x;
                                    float newSelfX = VSEditor.Shift ? DownParameterPos : VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    CURShort.Syllable.points[CURShort.index] = new Vector2(VSMath.LimitRange(CURShort.Syllable.points[CURShort.index].x + newSelfX - DownParameterPos, leftSelfBound, rightSelfBound), CURShort.Syllable.points[CURShort.index].y);
                                    DownParameterPos = newSelfX;
                                    break;

                                case CURType.Tail:
                                    float leftTailBound = CURShort.Syllable.tailPoints[CURShort.index - 1].x;
                                    float rightTailBound = CURShort.Syllable.tailPoints[CURShort.index + 1].x;
                                    float newTailX = VSEditor.Shift ? DownParameterPos : VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    CURShort.Syllable.tailPoints[CURShort.index] = new Vector2(VSMath.LimitRange(CURShort.Syllable.tailPoints[CURShort.index].x + newTailX - DownParameterPos, leftTailBound, rightTailBound), CURShort.Syllable.tailPoints[CURShort.index].y);
                                    DownParameterPos = newTailX;
                                    break;

                                case CURType.Head:
                                    float leftHeadBound = CURShort.Syllable.headPoints[CURShort.index - 1].x;
                                    float rightHeadBound = CURShort.Syllable.headPoints[CURShort.index + 1].x;
                                    float newHeadX = VSEditor.Shift ? DownParameterPos : VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    CURShort.Syllable.headPoints[CURShort.index] = new Vector2(VSMath.LimitRange(CURShort.Syllable.headPoints[CURShort.index].x + newHeadX - DownParameterPos, leftHeadBound, rightHeadBound), CURShort.Syllable.headPoints[CURShort.index].y);
                                    DownParameterPos = newHeadX;
                                    break;
                            }
                            CURShort.Syllable.isRendered = false;
                            CUR.Draw();
                        }
                    }
                }
                else
                {
                    // Left drags over the piano roll edit pitch only in pitch mode: pencil
                    // drawing, or moving the anchor placed at press.
                    if (PIT.isEdit)
                    {
                        if (IsPencil)
                        {
                            // noteR here is a pitch from Mouse2Pitch; Ctrl reuses DownPitch, so
                            // the drawn pitch stays level.
                            float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                            float noteR = VSEditor.Ctrl ? DownPitch : VSEditor.Mouse2Pitch(Input.mousePosition.y);
                            // Originals are captured into originShorts with the same left and
                            // right rules as the byte curves.
                            if (noteX < LeftDrawPos)
                            {
                                int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                                originShorts.InsertRange(0, VSEditor.EditTrack.PIT.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                                LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                            }
                            if (noteX > RightDrawPos)
                            {
                                int index = Mathf.CeilToInt(RightDrawPos);
                                originShorts.AddRange(VSEditor.EditTrack.PIT.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                                RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                            }

                            float deltaNote = noteX - DownParameterPos;
                            if (deltaNote > 0)//鼠标右移
                            {
                                int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                                for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.EditTrack.Duration); i < end; i++)
                                {
                                    // Each cell stores 100 times the interpolated pitch minus the
                                    // track's pitch value at the project index for that position,
                                    // cast to short. The same formula is used by OnAnchorSubmit.
                                    VSEditor.EditTrack.PIT[i] = (short)(100 * VSMath.LineLerp(DownPitch, noteR, (i - DownParameterPos) / deltaNote) - VSEditor.EditTrack.pitch[VSEditor.EditProject.Pos2Index(i)]);
                                }
                            }
                            else if (deltaNote < 0)//鼠标左移
                            {
                                deltaNote = -deltaNote;
                                int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                                for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.EditTrack.Duration); i < end; i++)
                                {
                                    VSEditor.EditTrack.PIT[i] = (short)(100 * VSMath.LineLerp(noteR, DownPitch, (i - noteX) / deltaNote) - VSEditor.EditTrack.pitch[VSEditor.EditProject.Pos2Index(i)]);
                                }
                            }
                            DownParameterPos = noteX;
                            DownPitch = noteR;
                            PIT.Draw();
                        }
                        else
                        {
                            // Anchor mode: the grabbed anchor is removed and the cursor point
                            // inserted again; the index InsertAnchor returns is kept for the next
                            // event.
                            Anchor.Anchors.RemoveAt(DragAnchorIndex);
                            DragAnchorIndex = Anchor.InsertAnchor(new Vector2(VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)), VSEditor.Mouse2Pitch(Input.mousePosition.y)));
                        }
                    }
                }
            }
            // Right drags erase. They capture originals and walk the same half-open cell ranges as
            // pencil drawing, but set every cell to the track default. Only the first view in the
            // fixed order with isEdit set is affected.
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                if (DownOnParameter)
                {
                    // noteR is recorded for consistency with the draw path but only the range
                    // matters; every touched DYN cell gets DefaultDYN, then DYN and the wave
                    // render are redrawn.
                    if (DYN.isEdit)
                    {
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.DYN.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.DYN.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        // Erased cells are [ceil(from), ceil(to)) in either direction, so erasing
                        // and drawing over the same motion touch identical cells.
                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.DYN[i] = VSEditor.EditTrack.DefaultDYN;
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.DYN[i] = VSEditor.EditTrack.DefaultDYN;
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        DYN.Draw();
                        VSEditor.NoteTrackWaveRender.Draw();
                    }
                    else if (STR.isEdit)
                    {
                        // STR erase: same range rules, cells set to DefaultSTR, only the STR view
                        // redrawn.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.STR.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.STR.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.STR[i] = VSEditor.EditTrack.DefaultSTR;
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.STR[i] = VSEditor.EditTrack.DefaultSTR;
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        STR.Draw();
                    }
                    else if (BRI.isEdit)
                    {
                        // BRI erase writes DefaultBRI over the touched range.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.BRI.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.BRI.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.BRI[i] = VSEditor.EditTrack.DefaultBRI;
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.BRI[i] = VSEditor.EditTrack.DefaultBRI;
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        BRI.Draw();
                    }
                    else if (VOC.isEdit)
                    {
                        // VOC erase writes DefaultVOC and also redraws NoteTrackWaveRender.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.VOC.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.VOC.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.VOC[i] = VSEditor.EditTrack.DefaultVOC;
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.VOC[i] = VSEditor.EditTrack.DefaultVOC;
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        VOC.Draw();
                        VSEditor.NoteTrackWaveRender.Draw();
                    }
                    else if (BRE.isEdit)
                    {
                        // BRE erase writes DefaultBRE and also redraws NoteTrackWaveRender.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.BRE.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.BRE.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.BRE[i] = VSEditor.EditTrack.DefaultBRE;
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.BRE[i] = VSEditor.EditTrack.DefaultBRE;
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        BRE.Draw();
                        VSEditor.NoteTrackWaveRender.Draw();
                    }
                    else if (GEN.isEdit)
                    {
                        // GEN erase writes DefaultGEN over the touched range.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.GEN.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.GEN.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.GEN[i] = VSEditor.EditTrack.DefaultGEN;
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.GEN[i] = VSEditor.EditTrack.DefaultGEN;
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        GEN.Draw();
                    }
                    else if (GWL.isEdit)
                    {
                        // GWL erase writes DefaultGWL and also redraws NoteTrackWaveRender.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.GWL.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.GWL.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.GWL[i] = VSEditor.EditTrack.DefaultGWL;
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.GWL[i] = VSEditor.EditTrack.DefaultGWL;
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        GWL.Draw();
                        VSEditor.NoteTrackWaveRender.Draw();
                    }
                    else if (XSY.isEdit)
                    {
                        // XSY erase writes DefaultXSY over the touched range.
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originBytes.InsertRange(0, VSEditor.EditTrack.XSY.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originBytes.AddRange(VSEditor.EditTrack.XSY.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); //向上取整
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.XSY[i] = VSEditor.EditTrack.DefaultXSY;
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.XSY[i] = VSEditor.EditTrack.DefaultXSY;
                            }
                        }
                        DownParameterPos = noteX;
                        DownR = noteR;

                        XSY.Draw();
                    }
                }
                else if (!DownOnWave)
                {
                    // Right drags on the wave strip do nothing here. On the piano roll, pitch mode
                    // erases PIT; otherwise the selection box drawn in LateUpdate handles the
                    // drag.
                    if (PIT.isEdit)
                    {
                        float noteX = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteR = VSEditor.Mouse2Pitch(Input.mousePosition.y);
                        if (noteX < LeftDrawPos)
                        {
                            int index = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration);
                            originShorts.InsertRange(0, VSEditor.EditTrack.PIT.GetRange(index, (Mathf.CeilToInt(LeftDrawPos) - index)));
                            LeftDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }
                        if (noteX > RightDrawPos)
                        {
                            int index = Mathf.CeilToInt(RightDrawPos);
                            originShorts.AddRange(VSEditor.EditTrack.PIT.GetRange(index, (VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.Duration) - index)));
                            RightDrawPos = VSMath.LimitRange(noteX, 0, VSEditor.Duration);
                        }

                        float deltaNote = noteX - DownParameterPos;
                        if (deltaNote > 0)//鼠标右移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.EditTrack.Duration); //向上取整
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.EditTrack.Duration); i < end; i++)
                            {
                                // By the pencil formula, a stored 0 means the drawn pitch times
                                // 100 equals the track's pitch value at that cell.
                                VSEditor.EditTrack.PIT[i] = 0;
                            }
                        }
                        else if (deltaNote < 0)//鼠标左移
                        {
                            int end = VSMath.LimitRange(Mathf.CeilToInt(DownParameterPos), 0, VSEditor.Duration);
                            for (int i = VSMath.LimitRange(Mathf.CeilToInt(noteX), 0, VSEditor.EditTrack.Duration); i < end; i++)
                            {
                                VSEditor.EditTrack.PIT[i] = 0;
                            }
                        }
                        DownParameterPos = noteX;
                        DownPitch = noteR;
                        PIT.Draw();
                    }
                }
            }
        }

        /// <summary>
        /// Single entry point for moving content. Disabled axes keep their current value, and the
        /// transform and bounds are only touched when the position actually changes.
        /// </summary>
        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal)
                position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical)
                position.y = m_Content.anchoredPosition.y;

            if (position != m_Content.anchoredPosition)
            {
                m_Content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        /// <summary>
        /// Snapshot for change detection; with no content the previous position is zero.
        /// </summary>
        protected void UpdatePrevData()
        {
            if (m_Content == null)
                m_PrevPosition = Vector2.zero;
            else
                m_PrevPosition = m_Content.anchoredPosition;
            m_PrevViewBounds = m_ViewBounds;
            m_PrevContentBounds = m_ContentBounds;
        }

        /// <summary>
        /// Handle size is the visible share: view size minus any out-of-bounds offset, over content
        /// size, clamped to 0..1. A 400 view over 1600 content gives 0.25. Content of size 0 gives
        /// 1. The value comes from the normalized position getters.
        /// </summary>
        private void UpdateScrollbars(Vector2 offset)
        {
            if (m_HorizontalScrollbar)
            {
                if (m_ContentBounds.size.x > 0)
                    m_HorizontalScrollbar.size = Mathf.Clamp01((m_ViewBounds.size.x - Mathf.Abs(offset.x)) / m_ContentBounds.size.x);
                else
                    m_HorizontalScrollbar.size = 1;

                m_HorizontalScrollbar.value = horizontalNormalizedPosition;
            }

            if (m_VerticalScrollbar)
            {
                if (m_ContentBounds.size.y > 0)
                    m_VerticalScrollbar.size = Mathf.Clamp01((m_ViewBounds.size.y - Mathf.Abs(offset.y)) / m_ContentBounds.size.y);
                else
                    m_VerticalScrollbar.size = 1;

                m_VerticalScrollbar.value = verticalNormalizedPosition;
            }
        }

        /// <summary>
        /// Combines both axes; setting it applies x then y through SetNormalizedPosition.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get
            {
                return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        /// <summary>
        /// 0 when the view's left edge meets the content's left edge, 1 at the right end. When
        /// content is no wider than the view it returns 1 or 0 depending on which left edge is
        /// further right, avoiding division by zero. Content min -600 and size 1600 with view min 0
        /// and size 400 give 600/1200 = 0.5.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get
            {
                UpdateBounds();
                if ((m_ContentBounds.size.x <= m_ViewBounds.size.x) || Mathf.Approximately(m_ContentBounds.size.x, m_ViewBounds.size.x))
                    return (m_ViewBounds.min.x > m_ContentBounds.min.x) ? 1 : 0;
                return (m_ViewBounds.min.x - m_ContentBounds.min.x) / (m_ContentBounds.size.x - m_ViewBounds.size.x);
            }
            set
            {
                SetNormalizedPosition(value, 0);
            }
        }

        /// <summary>
        /// Same as the horizontal getter along y, with 0 at the bottom of the content and 1 at the
        /// top.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get
            {
                UpdateBounds();
                if ((m_ContentBounds.size.y <= m_ViewBounds.size.y) || Mathf.Approximately(m_ContentBounds.size.y, m_ViewBounds.size.y))
                    return (m_ViewBounds.min.y > m_ContentBounds.min.y) ? 1 : 0;
                return (m_ViewBounds.min.y - m_ContentBounds.min.y) / (m_ContentBounds.size.y - m_ViewBounds.size.y);
            }
            set
            {
                SetNormalizedPosition(value, 1);
            }
        }

        /// <summary>
        /// Named methods so the exact delegate added to a scrollbar can be removed again in
        /// OnDisable and in the scrollbar setters.
        /// </summary>
        private void SetHorizontalNormalizedPosition(float value) { SetNormalizedPosition(value, 0); }
        private void SetVerticalNormalizedPosition(float value) { SetNormalizedPosition(value, 1); }

        /// <summary>
        /// Inverse of the getters: works out where the content's min corner must be for the given
        /// fraction and shifts localPosition by the difference. Hidden length 1200 and value 0.5
        /// with view min 0 put the content min at -600. Changes of 0.01 or less are skipped, so a
        /// scrollbar echoing the current value neither moves the content nor stops it.
        /// </summary>
        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            EnsureLayoutHasRebuilt();
            UpdateBounds();
            // How much the content is larger than the view.
            float hiddenLength = m_ContentBounds.size[axis] - m_ViewBounds.size[axis];
            // Where the position of the lower left corner of the content bounds should be, in the space of the view.
            float contentBoundsMinPosition = m_ViewBounds.min[axis] - value * hiddenLength;
            // The new content localPosition, in the space of the view.
            float newLocalPosition = m_Content.localPosition[axis] + contentBoundsMinPosition - m_ContentBounds.min[axis];

            var localPosition = m_Content.localPosition;
            if (Mathf.Abs(localPosition[axis] - newLocalPosition) > 0.01f)
            {
                localPosition[axis] = newLocalPosition;
                m_Content.localPosition = localPosition;
                m_Velocity[axis] = 0;
                UpdateBounds();
            }
        }

        /// <summary>
        /// Resistance curve for elastic overshoot. It grows with the overshoot but stays below
        /// viewSize and keeps its sign. An overshoot of 100 in a 400 view gives 1 - 1/1.1375 ≈
        /// 0.121, times 400 ≈ 48.
        /// </summary>
        private static float RubberDelta(float overStretching, float viewSize)
        {
            return (1 - (1 / ((Mathf.Abs(overStretching) * 0.55f / viewSize) + 1))) * viewSize * Mathf.Sign(overStretching);
        }

        /// <summary>
        /// A size change can change bounds and scrollbar needs, so layout is marked for rebuild.
        /// </summary>
        protected override void OnRectTransformDimensionsChange()
        {
            SetDirty();
        }

        /// <summary>
        /// In play mode, content must exceed the view by more than 0.01 to need scrolling. In edit
        /// mode this always returns true.
        /// </summary>
        private bool hScrollingNeeded
        {
            get
            {
                if (Application.isPlaying)
                    return m_ContentBounds.size.x > m_ViewBounds.size.x + 0.01f;
                return true;
            }
        }
        /// <summary>
        /// Vertical counterpart, with the same 0.01 tolerance and the same edit-mode result.
        /// </summary>
        private bool vScrollingNeeded
        {
            get
            {
                if (Application.isPlaying)
                    return m_ContentBounds.size.y > m_ViewBounds.size.y + 0.01f;
                return true;
            }
        }

        /// <summary>
        /// Required by ILayoutElement; this object computes no layout input of its own.
        /// </summary>
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        /// <summary>
        /// -1 tells the layout system these values are not set, so this element adds no size
        /// preference.
        /// </summary>
        public virtual float minWidth { get { return -1; } }
        public virtual float preferredWidth { get { return -1; } }
        public virtual float flexibleWidth { get { return -1; } }

        public virtual float minHeight { get { return -1; } }
        public virtual float preferredHeight { get { return -1; } }
        public virtual float flexibleHeight { get { return -1; } }

        public virtual int layoutPriority { get { return -1; } }

        /// <summary>
        /// Called by the layout system before SetLayoutVertical. In expand mode it first stretches
        /// viewRect over this object, rebuilds content and measures. It then insets for the
        /// vertical scrollbar if needed, then for the horizontal one, and rechecks vertical because
        /// the horizontal inset shortens the view.
        /// </summary>
        public virtual void SetLayoutHorizontal()
        {
            // Driven properties from the previous pass are released first and re-added only if
            // still needed.
            m_Tracker.Clear();

            if (m_HSliderExpand || m_VSliderExpand)
            {
                m_Tracker.Add(this, viewRect, DrivenTransformProperties.Anchors | DrivenTransformProperties.SizeDelta | DrivenTransformProperties.AnchoredPosition);

                // Make view full size to see if content fits.
                viewRect.anchorMin = Vector2.zero;
                viewRect.anchorMax = Vector2.one;
                viewRect.sizeDelta = Vector2.zero;
                viewRect.anchoredPosition = Vector2.zero;

                // Content layout is rebuilt immediately so its size is known against the full
                // viewport before deciding on insets.
                LayoutRebuilder.ForceRebuildLayoutImmediate(content);
                m_ViewBounds = new Bounds(viewRect.rect.center, viewRect.rect.size);
                m_ContentBounds = GetBounds();
            }

            // If it doesn't fit vertically, enable vertical scrollbar and try again.
            if (m_VSliderExpand && vScrollingNeeded)
            {
                // A negative sizeDelta x shrinks the stretched viewport by scrollbar width plus
                // spacing, then content is rebuilt and measured again.
                viewRect.sizeDelta = new Vector2(-(m_VSliderWidth + m_VerticalScrollbarSpacing), viewRect.sizeDelta.y);
                LayoutRebuilder.ForceRebuildLayoutImmediate(content);
                m_ViewBounds = new Bounds(viewRect.rect.center, viewRect.rect.size);
                m_ContentBounds = GetBounds();
            }

            // If it doesn't fit horizontally, enable horizontal scrollbar and try again.
            if (m_HSliderExpand && hScrollingNeeded)
            {
                // Shortens the viewport by scrollbar height plus spacing; no content rebuild is
                // done for this step.
                viewRect.sizeDelta = new Vector2(viewRect.sizeDelta.x, -(m_HSliderHeight + m_HorizontalScrollbarSpacing));
                m_ViewBounds = new Bounds(viewRect.rect.center, viewRect.rect.size);
                m_ContentBounds = GetBounds();
            }

            // If the vertical slider didn't kick in the first time, and the horizontal one did,
            // we need to check again if the vertical slider now needs to kick in.
            // If it doesn't fit vertically, enable vertical scrollbar and try again.
            if (m_VSliderExpand && vScrollingNeeded && viewRect.sizeDelta.x == 0 && viewRect.sizeDelta.y < 0)
            {
                viewRect.sizeDelta = new Vector2(-(m_VSliderWidth + m_VerticalScrollbarSpacing), viewRect.sizeDelta.y);
            }
        }

        /// <summary>
        /// Runs after SetLayoutHorizontal, so the bounds stored here reflect the final viewport
        /// size.
        /// </summary>
        public virtual void SetLayoutVertical()
        {
            UpdateScrollbarLayout();
            m_ViewBounds = new Bounds(viewRect.rect.center, viewRect.rect.size);
            m_ContentBounds = GetBounds();
        }

        /// <summary>
        /// Vertical is updated before horizontal; each bar is decided on its own.
        /// </summary>
        private void UpdateScrollbarVisibility()
        {
            UpdateOneScrollbarVisibility(vScrollingNeeded, m_Vertical, m_VerticalScrollbarVisibility, m_VerticalScrollbar);
            UpdateOneScrollbarVisibility(hScrollingNeeded, m_Horizontal, m_HorizontalScrollbarVisibility, m_HorizontalScrollbar);
        }

        /// <summary>
        /// SetActive is called only when the state differs, so enable and disable callbacks do not
        /// fire every frame.
        /// </summary>
        private static void UpdateOneScrollbarVisibility(bool xScrollingNeeded, bool xAxisEnabled, ScrollbarVisibility scrollbarVisibility, Scrollbar scrollbar)
        {
            if (scrollbar)
            {
                if (scrollbarVisibility == ScrollbarVisibility.Permanent)
                {
                    if (scrollbar.gameObject.activeSelf != xAxisEnabled)
                        scrollbar.gameObject.SetActive(xAxisEnabled);
                }
                else
                {
                    if (scrollbar.gameObject.activeSelf != xScrollingNeeded)
                        scrollbar.gameObject.SetActive(xScrollingNeeded);
                }
            }
        }

        /// <summary>
        /// In expand mode the horizontal bar stretches across the width and leaves room for the
        /// vertical one while that is needed; the vertical bar does the same along the height. Only
        /// the properties along each bar are driven, so its other anchors stay as set in the scene.
        /// </summary>
        private void UpdateScrollbarLayout()
        {
            if (m_VSliderExpand && m_HorizontalScrollbar)
            {
                m_Tracker.Add(this, m_HorizontalScrollbarRect, DrivenTransformProperties.AnchorMinX | DrivenTransformProperties.AnchorMaxX | DrivenTransformProperties.SizeDeltaX | DrivenTransformProperties.AnchoredPositionX);
                m_HorizontalScrollbarRect.anchorMin = new Vector2(0, m_HorizontalScrollbarRect.anchorMin.y);
                m_HorizontalScrollbarRect.anchorMax = new Vector2(1, m_HorizontalScrollbarRect.anchorMax.y);
                m_HorizontalScrollbarRect.anchoredPosition = new Vector2(0, m_HorizontalScrollbarRect.anchoredPosition.y);

                if (vScrollingNeeded)
                    m_HorizontalScrollbarRect.sizeDelta = new Vector2(-(m_VSliderWidth + m_VerticalScrollbarSpacing), m_HorizontalScrollbarRect.sizeDelta.y);
                else
                    m_HorizontalScrollbarRect.sizeDelta = new Vector2(0, m_HorizontalScrollbarRect.sizeDelta.y);
            }

            if (m_HSliderExpand && m_VerticalScrollbar)
            {
                m_Tracker.Add(this, m_VerticalScrollbarRect, DrivenTransformProperties.AnchorMinY | DrivenTransformProperties.AnchorMaxY | DrivenTransformProperties.SizeDeltaY | DrivenTransformProperties.AnchoredPositionY);
                m_VerticalScrollbarRect.anchorMin = new Vector2(m_VerticalScrollbarRect.anchorMin.x, 0);
                m_VerticalScrollbarRect.anchorMax = new Vector2(m_VerticalScrollbarRect.anchorMax.x, 1);
                m_VerticalScrollbarRect.anchoredPosition = new Vector2(m_VerticalScrollbarRect.anchoredPosition.x, 0);

                if (hScrollingNeeded)
                    m_VerticalScrollbarRect.sizeDelta = new Vector2(m_VerticalScrollbarRect.sizeDelta.x, -(m_HSliderHeight + m_HorizontalScrollbarSpacing));
                else
                    m_VerticalScrollbarRect.sizeDelta = new Vector2(m_VerticalScrollbarRect.sizeDelta.x, 0);
            }
        }

        protected void UpdateBounds()
        {
            // Recomputed from the transforms on every call; nothing is cached between calls.
            m_ViewBounds = new Bounds(viewRect.rect.center, viewRect.rect.size);
            m_ContentBounds = GetBounds();

            // Without content the empty bounds stay as measured and no padding or clamping is
            // done.
            if (m_Content == null)
                return;

            // Make sure content bounds are at least as large as view by adding padding if not.
            // One might think at first that if the content is smaller than the view, scrolling should be allowed.
            // However, that's not how scroll views normally work.
            // Scrolling is *only* possible when content is *larger* than view.
            // We use the pivot of the content rect to decide in which directions the content bounds should be expanded.
            // E.g. if pivot is at top, bounds are expanded downwards.
            // This also works nicely when ContentSizeFitter is used on the content.
            Vector3 contentSize = m_ContentBounds.size;
            Vector3 contentPos = m_ContentBounds.center;
            Vector2 excess = m_Content.pivot;
            AdjustBounds(ref m_ViewBounds, ref excess, ref contentSize, ref contentPos);
            m_ContentBounds.size = contentSize;
            m_ContentBounds.center = contentPos;

            if (movementType == MovementType.Clamped)
            {
                // Adjust content so that content bounds bottom (right side) is never higher (to the left) than the view bounds bottom (right side).
                // top (left side) is never lower (to the right) than the view bounds top (left side).
                // All this can happen if content has shrunk.
                // This works because content size is at least as large as view size (because of the call to InternalGetBounds above).
                Vector2 delta = Vector2.zero;
                // Moves the content back when it has shrunk away from the view. View x 0..400 with
                // content -100..300 gives delta.x min(100, 100) = 100, shifting content right so
                // its right edge meets the view's.
                if (m_ViewBounds.max.x > m_ContentBounds.max.x)
                {
                    delta.x = Math.Min(m_ViewBounds.min.x - m_ContentBounds.min.x, m_ViewBounds.max.x - m_ContentBounds.max.x);
                }
                else if (m_ViewBounds.min.x < m_ContentBounds.min.x)
                {
                    delta.x = Math.Max(m_ViewBounds.min.x - m_ContentBounds.min.x, m_ViewBounds.max.x - m_ContentBounds.max.x);
                }

                if (m_ViewBounds.min.y < m_ContentBounds.min.y)
                {
                    delta.y = Math.Max(m_ViewBounds.min.y - m_ContentBounds.min.y, m_ViewBounds.max.y - m_ContentBounds.max.y);
                }
                else if (m_ViewBounds.max.y > m_ContentBounds.max.y)
                {
                    delta.y = Math.Min(m_ViewBounds.min.y - m_ContentBounds.min.y, m_ViewBounds.max.y - m_ContentBounds.max.y);
                }
                // Only a nonzero correction recomputes contentPos: anchoredPosition plus delta,
                // with disabled axes kept, then padded again by AdjustBounds.
                if (delta.sqrMagnitude > float.Epsilon)
                {
                    contentPos = m_Content.anchoredPosition + delta;
                    if (!m_Horizontal)
                        contentPos.x = m_Content.anchoredPosition.x;
                    if (!m_Vertical)
                        contentPos.y = m_Content.anchoredPosition.y;
                    AdjustBounds(ref m_ViewBounds, ref excess, ref contentSize, ref contentPos);
                }
            }
        }

        /**
            * Helper function to update the rect in cases there are pivot differences between the view and the content.
            */
        internal static void AdjustBounds(ref Bounds viewBounds, ref Vector2 contentPivot, ref Vector3 contentSize, ref Vector3 contentPos)
        {
            // Make sure content bounding box in larger than the view by doing the following:
            // Reverse the way of// how the pivot impacts the size of the bounding rectangle
            // compared to how pivot is used to move rect away from the origin. Moving away
            // from origin grows the rectangle in the opposite direction.
            // For elements to not overlap (in a step before scrollrect makes elmenets mutually overlapping), one need to do opposite thing here.
            Vector3 excess = viewBounds.size - contentSize;
            // Example: view width 400, content width 300 and pivot x 0 give excess 100; the centre
            // moves 50 right, so the padded 400-wide box keeps the content's left edge where it
            // was.
            if (excess.x > 0)
            {
                contentPos.x -= excess.x * (contentPivot.x - 0.5f);
                contentSize.x = viewBounds.size.x;
            }
            if (excess.y > 0)
            {
                contentPos.y -= excess.y * (contentPivot.y - 0.5f);
                contentSize.y = viewBounds.size.y;
            }
        }

        /// <summary>
        /// Content corners are converted to the view's local space so bounds can be compared with
        /// m_ViewBounds directly.
        /// </summary>
        private Bounds GetBounds()
        {
            if (m_Content == null)
                return new Bounds();

            m_Content.GetWorldCorners(m_Corners);
            var viewWorldToLocalMatrix = viewRect.worldToLocalMatrix;
            return InternalGetBounds(m_Corners, ref viewWorldToLocalMatrix);
        }
        /// <summary>
        /// Transforms the four corners into view space and takes their min and max, so rotated or
        /// scaled content still yields an axis-aligned box in view space.
        /// </summary>
        internal static Bounds InternalGetBounds(Vector3[] corners, ref Matrix4x4 viewWorldToLocalMatrix)
        {
            var vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            for (int j = 0; j < 4; j++)
            {
                Vector3 v = viewWorldToLocalMatrix.MultiplyPoint3x4(corners[j]);
                vMin = Vector3.Min(v, vMin);
                vMax = Vector3.Max(v, vMax);
            }

            var bounds = new Bounds(vMin, Vector3.zero);
            bounds.Encapsulate(vMax);
            return bounds;
        }
        /// <summary>
        /// Uses the current cached bounds, so callers refresh them with UpdateBounds first.
        /// </summary>
        private Vector2 CalculateOffset(Vector2 delta)
        {
            return InternalCalculateOffset(ref m_ViewBounds, ref m_ContentBounds, m_Horizontal, m_Vertical, m_MovementType, ref delta);
        }
        /// <summary>
        /// Returns how far content, after moving by delta, must shift to keep covering the view.
        /// Horizontally the left edge is checked before the right; vertically the top before the
        /// bottom. View 0..400, content -100..1500 and delta +150 give min.x 50 and offset.x -50.
        /// </summary>
        internal static Vector2 InternalCalculateOffset(ref Bounds viewBounds, ref Bounds contentBounds, bool horizontal, bool vertical, MovementType movementType, ref Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (movementType == MovementType.Unrestricted)
                return offset;

            Vector2 min = contentBounds.min;
            Vector2 max = contentBounds.max;

            // min/max offset extracted to check if approximately 0 and avoid recalculating layout every frame (case 1010178)

            if (horizontal)
            {
                min.x += delta.x;
                max.x += delta.x;
                float maxOffset = viewBounds.max.x - max.x;
                float minOffset = viewBounds.min.x - min.x;

                if (minOffset < -0.001f)
                    offset.x = minOffset;
                else if (maxOffset > 0.001f)
                    offset.x = maxOffset;
            }

            if (vertical)
            {
                min.y += delta.y;
                max.y += delta.y;

                float maxOffset = viewBounds.max.y - max.y;
                float minOffset = viewBounds.min.y - min.y;

                if (maxOffset > 0.001f)
                    offset.y = maxOffset;
                else if (minOffset < -0.001f)
                    offset.y = minOffset;
            }

            return offset;
        }

        /// <summary>
        /// Marks only the layout for rebuild; cached scrollbar data is left alone. Does nothing
        /// while IsActive is false.
        /// </summary>
        protected void SetDirty()
        {
            if (!IsActive())
                return;

            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        /// <summary>
        /// Also re-registers for the canvas rebuild so Prelayout refreshes cached scrollbar data,
        /// and clears m_ViewRect so viewRect re-resolves.
        /// </summary>
        protected void SetDirtyCaching()
        {
            if (!IsActive())
                return;

            CanvasUpdateRegistry.RegisterCanvasElementForLayoutRebuild(this);
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            m_ViewRect = null;
        }

        /// <summary>
        /// Runs every frame. The first part is scroll motion: spring-back or inertia when not
        /// dragging, velocity sampling during middle drags, then scrollbar and event updates on
        /// change. The second part is editing: with no button held it detects hover, otherwise it
        /// advances the active gesture.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (!m_Content)
                return;

            EnsureLayoutHasRebuilt();
            UpdateBounds();
            // Unscaled time keeps scrolling speed independent of Time.timeScale.
            float deltaTime = Time.unscaledDeltaTime;
            // Offset with zero delta is how far the content currently is out of bounds.
            Vector2 offset = CalculateOffset(Vector2.zero);
            // Skipped during middle drags, and when content sits in bounds with no velocity.
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    // Apply spring physics if movement is elastic and content has an offset from the view.
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0)
                    {
                        float speed = m_Velocity[axis];
                        float elasticity = m_Elasticity;
                        // check if content is dragged by the user and if not apply elastic speed multiply.
                        if (m_Scrolling == true)
                            elasticity *= 3f;

                        // SmoothDamp moves toward the in-bounds position; speeds below 1 are
                        // zeroed so the motion ends instead of creeping.
                        position[axis] = Mathf.SmoothDamp(m_Content.anchoredPosition[axis], m_Content.anchoredPosition[axis] + offset[axis], ref speed, elasticity, Mathf.Infinity, deltaTime);
                        if (Mathf.Abs(speed) < 1)
                            speed = 0;
                        m_Velocity[axis] = speed;
                        // Else move content according to velocity with deceleration applied.
                    }
                    else if (m_Inertia)
                    {
                        // At 60 frames per second with rate 0.135, each frame multiplies velocity
                        // by about 0.967; below 1 it snaps to zero.
                        m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, deltaTime);
                        if (Mathf.Abs(m_Velocity[axis]) < 1)
                            m_Velocity[axis] = 0;
                        position[axis] += m_Velocity[axis] * deltaTime;
                    }
                    // If we have neither elaticity or friction, there shouldn't be any velocity.
                    else
                    {
                        m_Velocity[axis] = 0;
                    }
                }

                // Clamped content is corrected against the move just computed, so inertia cannot
                // carry it out of bounds.
                if (m_MovementType == MovementType.Clamped)
                {
                    offset = CalculateOffset(position - m_Content.anchoredPosition);
                    position += offset;
                }

                SetContentAnchoredPosition(position);
            }

            // During middle drags velocity is blended toward the speed seen this frame, so inertia
            // continues in that direction after release.
            if (m_Dragging && m_Inertia)
            {
                Vector3 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / deltaTime;
                m_Velocity = Vector3.Lerp(m_Velocity, newVelocity, deltaTime * 10);
            }

            // Any change to bounds or position since the last snapshot refreshes scrollbars, fires
            // onValueChanged and takes a new snapshot, so the event fires once per changed frame.
            if (m_ViewBounds != m_PrevViewBounds || m_ContentBounds != m_PrevContentBounds || m_Content.anchoredPosition != m_PrevPosition)
            {
                UpdateScrollbars(offset);
                UISystemProfilerApi.AddMarker("ScrollRect.value", this);
                m_OnValueChanged.Invoke(normalizedPosition);
                UpdatePrevData();
            }

            // Visibility is updated every frame, not only on change, so AutoHide reacts as soon as
            // content size crosses the view size.
            UpdateScrollbarVisibility();
            // m_Scrolling lasts exactly one frame.
            m_Scrolling = false;
            // Hover detection runs only when neither main button is held and no DragValue or
            // DragInputValue widget is being dragged or hovered; otherwise the branch at the end
            // advances the current gesture.
            if (!PianoWindow.LeftIsDown && !PianoWindow.RightIsDown && !global::DragValue.isDragging && !global::DragValue.isHover && !global::DragInputValue.isDragging && !global::DragInputValue.isHover)
            {
                // Below Title only curve handles are tracked, and only while wave editing is on;
                // above Title notes are hit-tested.
                if (Input.mousePosition.y < Title.position.y)
                {
                    if (VSEditor.NoteTrackWaveRender.isEdit)
                    {
                        // Handles are matched in piano x within CUR.size either side of their pos,
                        // scanning from the end, so the later entry wins where two overlap.
                        float pianoScreenX = VSEditor.Mouse2PianoX(Input.mousePosition.x);
                        HoverSyllable = null;
                        CURLong = null; CURShort = null;
                        // In the wave strip, long handles are tried first, then short handles. If
                        // neither is hit, the section under the cursor is taken from the last long
                        // handle at or left of the cursor.
                        if (Input.mousePosition.y < transform.position.y)
                        {
                            for (int i = NoteTrackWaveRender.CURLongs.Count - 1; i >= 0; i--)
                            {
                                if (pianoScreenX > NoteTrackWaveRender.CURLongs[i].pos - CUR.size && pianoScreenX < NoteTrackWaveRender.CURLongs[i].pos + CUR.size)
                                {
                                    CURLong = NoteTrackWaveRender.CURLongs[i];
                                    break;
                                }
                            }
                            if (CURLong == null)
                            {
                                for (int i = NoteTrackWaveRender.CURShorts.Count - 1; i >= 0; i--)
                                {
                                    if (pianoScreenX > NoteTrackWaveRender.CURShorts[i].pos - CUR.size && pianoScreenX < NoteTrackWaveRender.CURShorts[i].pos + CUR.size)
                                    {
                                        CURShort = NoteTrackWaveRender.CURShorts[i];
                                        break;
                                    }
                                }
                                if (CURShort == null)
                                {
                                    for (int i = NoteTrackWaveRender.CURLongs.Count - 1; i >= 0; i--)
                                    {
                                        // A Head handle gives the right syllable's head. A Self
                                        // handle gives the right syllable's body, or the left
                                        // syllable's tail when no syllable follows.
                                        if (pianoScreenX >= NoteTrackWaveRender.CURLongs[i].pos)
                                        {
                                            switch (NoteTrackWaveRender.CURLongs[i].CURType)
                                            {
                                                case CURType.Head:
                                                    HoverSyllable = NoteTrackWaveRender.CURLongs[i].RightSyllable;
                                                    CURType = CURType.Head;
                                                    break;

                                                case CURType.Self:
                                                    if (NoteTrackWaveRender.CURLongs[i].RightSyllable != null)
                                                    {
                                                        HoverSyllable = NoteTrackWaveRender.CURLongs[i].RightSyllable;
                                                        CURType = CURType.Self;
                                                    }
                                                    else
                                                    {
                                                        HoverSyllable = NoteTrackWaveRender.CURLongs[i].LeftSyllable;
                                                        CURType = CURType.Tail;
                                                    }
                                                    break;
                                            }
                                            // Only the first long handle at or left of the cursor,
                                            // scanning from the end, is used.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // In the parameter area only the section lookup runs, so CURLong and
                            // CURShort stay null there.
                            for (int i = NoteTrackWaveRender.CURLongs.Count - 1; i >= 0; i--)
                            {
                                if (pianoScreenX >= NoteTrackWaveRender.CURLongs[i].pos)
                                {
                                    switch (NoteTrackWaveRender.CURLongs[i].CURType)
                                    {
                                        case CURType.Head:
                                            HoverSyllable = NoteTrackWaveRender.CURLongs[i].RightSyllable;
                                            CURType = CURType.Head;
                                            break;

                                        case CURType.Self:
                                            if (NoteTrackWaveRender.CURLongs[i].RightSyllable != null)
                                            {
                                                HoverSyllable = NoteTrackWaveRender.CURLongs[i].RightSyllable;
                                                CURType = CURType.Self;
                                            }
                                            else
                                            {
                                                HoverSyllable = NoteTrackWaveRender.CURLongs[i].LeftSyllable;
                                                CURType = CURType.Tail;
                                            }
                                            break;
                                    }
                                    break;
                                }
                            }
                        }

                        // The stretch cursor is shown only in the wave strip over a handle;
                        // elsewhere the default cursor is restored.
                        if (Input.mousePosition.y < transform.position.y)
                        {
                            if (CURLong != null || CURShort != null)
                            {
                                Cursor.SetCursor(VSEditor.Stretch, new Vector2(VSEditor.Stretch.width / 2, VSEditor.Stretch.height / 2), CursorMode.ForceSoftware);
                            }
                            else
                            {
                                Cursor.SetCursor(null, Vector2.zero, CursorMode.ForceSoftware);
                            }
                        }
                        else
                        {
                            Cursor.SetCursor(null, Vector2.zero, CursorMode.ForceSoftware);
                        }
                    }
                }
                else
                {
                    // Note hover is skipped in pitch mode, so HoverNote and the stretch targets
                    // keep their last values there.
                    if (!PIT.isEdit)
                    {
                        // Cleared before testing, so leaving all notes leaves all three null.
                        HoverNote = null;
                        HeadStretch = null; TailStretch = null;
                        // Only the area between transform y plus the scaled scrollbar height and
                        // transform y plus the scaled rect height, and right of transform x, is
                        // tested. Heights are multiplied by CanvasScaler.scaleFactor to compare
                        // with screen pixels.
                        if (Input.mousePosition.y < transform.position.y + GetComponent<RectTransform>().rect.height * VSEditor.CanvasScaler.scaleFactor && Input.mousePosition.y > transform.position.y + horizontalScrollbar.GetComponent<RectTransform>().rect.height * VSEditor.CanvasScaler.scaleFactor && Input.mousePosition.x > transform.position.x)
                        {
                            foreach (RectTransform Note in VSEditor.PianoWindowRender.Notes)
                            {
                                // A note is hit when the cursor is inside its vertical extent;
                                // horizontally the hit zone reaches 5 pixels past its left end and
                                // 5 scaled units past its right end.
                                if (Note.gameObject.activeSelf && Input.mousePosition.y > Note.position.y && Input.mousePosition.y < Note.position.y + Note.rect.height * VSEditor.CanvasScaler.scaleFactor)
                                {
                                    float headDis = Input.mousePosition.x - Note.position.x + 5;
                                    if (headDis > 0)
                                    {
                                        float tailDis = Note.position.x + (Note.rect.width + 5) * VSEditor.CanvasScaler.scaleFactor - Input.mousePosition.x;
                                        if (tailDis > 0)
                                        {
                                            // When both ends are under 10 away, as on a short
                                            // note, the tail wins because it is checked first; a
                                            // head stretch needs the cursor near the left end
                                            // only.
                                            if (tailDis < 10)
                                            {
                                                Cursor.SetCursor(VSEditor.Stretch, new Vector2(11, 4), CursorMode.ForceSoftware);
                                                TailStretch = Note.GetComponent<NoteSelf>().Note;
                                                // The first note hit ends this frame's work, so
                                                // notes later in the list are not tested.
                                                return;
                                            }
                                            else if (headDis < 10)
                                            {
                                                Cursor.SetCursor(VSEditor.Stretch, new Vector2(11, 4), CursorMode.ForceSoftware);
                                                HeadStretch = Note.GetComponent<NoteSelf>().Note;
                                                return;
                                            }
                                            else
                                            {
                                                // The body of the note: the default cursor is shown
                                                // and the note becomes HoverNote for the next press.
                                                Cursor.SetCursor(null, Vector2.zero, CursorMode.ForceSoftware);
                                                HoverNoteSelf = Note.GetComponent<NoteSelf>();
                                                HoverNote = HoverNoteSelf.Note;
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // No note was hit, so the default cursor is restored.
                        if (HeadStretch == null && TailStretch == null)
                        {
                            Cursor.SetCursor(null, Vector2.zero, CursorMode.ForceSoftware);
                        }
                    }
                }
            }
            else
            {
                // Gesture updates while a button is held. At most one of new note, move and
                // stretch runs; the selection box runs independently of them.
                if (NewNoting)
                {
                    // The cursor position is snapped to the quantification grid unless Alt is
                    // held, and kept at 0 or more. Dragging left of the press flips the note so
                    // pos is the smaller end: press at 960 and cursor at 480 give pos 480 and
                    // duration 480.
                    int duration = Math.Max(0, VSEditor.Alt ? (int)VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)) : VSEditor.PianoX2QuantificationPos(VSEditor.Mouse2PianoX(Input.mousePosition.x)));
                    if (duration >= VSEditor.DownNewNotePos)
                    {
                        VSEditor.NewNote.duration = duration - VSEditor.DownNewNotePos;
                        VSEditor.NewNote.pos = VSEditor.DownNewNotePos;
                    }
                    else
                    {
                        VSEditor.NewNote.duration = VSEditor.DownNewNotePos - duration;
                        VSEditor.NewNote.pos = duration;
                    }
                    // Pitch is the key row under the cursor, limited to 0..128; the preview
                    // rectangle is placed from pos and pitch in piano space plus the interface
                    // offset.
                    VSEditor.NewNote.pitch = (Pitch)VSMath.LimitRange((int)(VSEditor.Mouse2PianoY(Input.mousePosition.y) / VSEditor.PianoKeyHeight), 0, 128);
                    VSEditor.NewNotePreview.GetComponent<RectTransform>().anchoredPosition = new Vector2(VSEditor.Pos2PianoX(VSEditor.NewNote.pos), (int)VSEditor.NewNote.pitch * VSEditor.PianoKeyHeight) + VSEditor.PianoInterface.anchoredPosition;
                    VSEditor.NewNotePreview.GetComponent<RectTransform>().sizeDelta = new Vector2(VSEditor.Pos2PianoX(VSEditor.NewNote.duration), VSEditor.PianoKeyHeight);
                }
                else if (NoteMoving)
                {
                    // Alt uses the raw position difference; otherwise the difference goes through
                    // Pos2PianoQuantificationPos. DeltaPitch is key rows moved since press.
                    DeltaPos = VSEditor.Alt ? (int)VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)) - DownPos : VSEditor.Pos2PianoQuantificationPos(VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)) - DownPos);
                    DeltaPitch = (int)(VSEditor.Mouse2PianoY(Input.mousePosition.y) / VSEditor.PianoKeyHeight) - DownPitchIndex;
                    for (int i = 0; i < PreviewNotes.Count; i++)
                    {
                        // Previews are computed from the unchanged originals, so offsets never
                        // compound; positions stop at 0 and pitches stay within 0..127, the same
                        // limits OnPointerUp uses.
                        PreviewNotes[i].pos = Math.Max(VSEditor.SelectedNotes[i].pos + DeltaPos, 0);
                        PreviewNotes[i].pitch = (Pitch)VSMath.LimitRange((int)VSEditor.SelectedNotes[i].pitch + DeltaPitch, 0, 127);
                    }
                    VSEditor.PianoWindowRender.DrawPreviewNotes();
                }
                else if (TailStretching)
                {
                    // Same delta rule as moving: raw with Alt, otherwise passed through
                    // Pos2PianoQuantificationPos.
                    DeltaPos = VSEditor.Alt ? (int)VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)) - DownPos : VSEditor.Pos2PianoQuantificationPos(VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)) - DownPos);
                    // Duration is computed from TempNote, the press-time copy, so the delta does
                    // not compound across frames. The minimum length is 1 with Alt, otherwise
                    // Theory.resolution (1920) / PianoQuantificationLevel in integer division, for
                    // example 120 at level 16.
                    TailStretch.duration = Math.Max(TempNote.duration + DeltaPos, VSEditor.Alt ? 1 : Theory.resolution / VSEditor.PianoQuantificationLevel);
                    int curIndex = VSEditor.EditTrack.Notes.IndexOf(TailStretch);
                    // If another note follows in list order, the duration is capped so this note
                    // ends at that note's pos.
                    if (curIndex < VSEditor.EditTrack.Notes.Count - 1)
                    {
                        TailStretch.duration = Math.Min(TailStretch.duration, VSEditor.EditTrack.Notes[curIndex + 1].pos - TailStretch.pos);
                    }
                    VSEditor.PianoWindowRender.DrawNotes();
                    VSEditor.EditTrack.TrackBox.Draw();
                }
                else if (HeadStretching)
                {
                    DeltaPos = VSEditor.Alt ? (int)VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)) - DownPos : VSEditor.Pos2PianoQuantificationPos(VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)) - DownPos);
                    // The right end stays fixed. pos is kept between the previous note's end, or 0
                    // for the first note, and the right end minus the minimum length, and duration
                    // is recomputed so the end does not move. A note at 960 with length 480 at
                    // level 16 can start no later than 1320.
                    int rightBound = HeadStretch.pos + HeadStretch.duration, leftBound;
                    int curIndex = VSEditor.EditTrack.Notes.IndexOf(HeadStretch);
                    if (curIndex == 0) leftBound = 0;
                    else leftBound = VSEditor.EditTrack.Notes[curIndex - 1].pos + VSEditor.EditTrack.Notes[curIndex - 1].duration;
                    HeadStretch.pos = VSMath.LimitRange(TempNote.pos + DeltaPos, leftBound, rightBound - (VSEditor.Alt ? 1 : Theory.resolution / VSEditor.PianoQuantificationLevel));
                    HeadStretch.duration = rightBound - HeadStretch.pos;
                    VSEditor.PianoWindowRender.DrawNotes();
                    VSEditor.EditTrack.TrackBox.Draw();
                }

                // Shift selects a rectangle in time and key rows; without Shift the box covers the
                // full height and selects by time. Notes inside get the selected colour, others go
                // back to the normal colour unless already selected. Only colours change here;
                // OnPointerUp sets isSelected.
                if (IsSelecting)
                {
                    Color SelectColor = VSEditor.EditTrack.Singer.SelectedColor;
                    Color NoteColor = VSEditor.EditTrack.Singer.Color;
                    if (VSEditor.Shift)
                    {
                        float startNoteX, endNoteX;
                        // The cursor is snapped to the grid unless Alt is held, the same rule used
                        // for DownSelectPos at press.
                        float noteX = VSEditor.Alt ? VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)) : VSEditor.PianoX2QuantificationPos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        float noteY = VSEditor.Mouse2PianoY(Input.mousePosition.y) / VSEditor.PianoKeyHeight;
                        float startNoteY, endNoteY;
                        // Start and end are ordered so the box has positive size whichever way the
                        // cursor went from DownSelectPos.
                        if (noteX < VSEditor.DownSelectPos.x)
                        {
                            startNoteX = noteX;
                            endNoteX = VSEditor.DownSelectPos.x;
                        }
                        else
                        {
                            endNoteX = noteX;
                            startNoteX = VSEditor.DownSelectPos.x;
                        }
                        if (noteY < VSEditor.DownSelectPos.y)
                        {
                            startNoteY = noteY;
                            endNoteY = VSEditor.DownSelectPos.y;
                        }
                        else
                        {
                            endNoteY = noteY;
                            startNoteY = VSEditor.DownSelectPos.y;
                        }
                        Vector2 selectStart = new Vector2(VSEditor.Pos2PianoX(startNoteX), VSEditor.PianoKeyHeight * startNoteY);
                        VSEditor.NoteSelect.anchoredPosition = selectStart + VSEditor.PianoInterface.anchoredPosition;
                        Vector2 selectEnd = new Vector2(VSEditor.Pos2PianoX(endNoteX), VSEditor.PianoKeyHeight * endNoteY);
                        VSEditor.NoteSelect.sizeDelta = selectEnd - selectStart;
                        foreach (RectTransform Note in VSEditor.PianoWindowRender.Notes)
                        {
                            // The overlap test is in piano coordinates: a note counts if its left
                            // and bottom are before the box end and its right and top are past the
                            // box start, so partial overlap counts.
                            Vector2 rightTop = new Vector2(VSEditor.Mouse2PianoX(Note.position.x + Note.rect.width * VSEditor.CanvasScaler.scaleFactor), VSEditor.Mouse2PianoY(Note.position.y + Note.rect.height * VSEditor.CanvasScaler.scaleFactor));
                            if (VSEditor.Mouse2PianoX(Note.position.x) < selectEnd.x && rightTop.x > selectStart.x && VSEditor.Mouse2PianoY(Note.position.y) < selectEnd.y && rightTop.y > selectStart.y)
                            {
                                Note.GetComponent<NoteSelf>().Back.color = SelectColor;
                            }
                            else if (!Note.GetComponent<NoteSelf>().Note.isSelected)
                            {
                                Note.GetComponent<NoteSelf>().Back.color = NoteColor;
                            }
                        }
                    }
                    else
                    {
                        float startNoteX, endNoteX;
                        // Only x is used without Shift; the box height is the whole piano
                        // interface.
                        float noteX = VSEditor.Alt ? VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)) : VSEditor.PianoX2QuantificationPos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                        if (noteX < VSEditor.DownSelectPos.x)
                        {
                            startNoteX = noteX;
                            endNoteX = VSEditor.DownSelectPos.x;
                        }
                        else
                        {
                            endNoteX = noteX;
                            startNoteX = VSEditor.DownSelectPos.x;
                        }
                        float realStartNoteX = VSEditor.Pos2PianoX(startNoteX);
                        VSEditor.NoteSelect.anchoredPosition = new Vector2(realStartNoteX, 0) + VSEditor.PianoInterface.anchoredPosition;
                        float realEndNoteX = VSEditor.Pos2PianoX(endNoteX);
                        VSEditor.NoteSelect.sizeDelta = new Vector2(realEndNoteX - realStartNoteX, VSEditor.PianoInterface.rect.height);
                        foreach (RectTransform Note in VSEditor.PianoWindowRender.Notes)
                        {
                            // Notes are compared by their screen extent converted to piano x, so
                            // partially covered notes count here too.
                            float noteEnd = VSEditor.Mouse2PianoX(Note.position.x + Note.rect.width * VSEditor.CanvasScaler.scaleFactor);
                            if (VSEditor.Mouse2PianoX(Note.position.x) < realEndNoteX && noteEnd > realStartNoteX)
                            {
                                Note.GetComponent<NoteSelf>().Back.color = SelectColor;
                            }
                            else if (!Note.GetComponent<NoteSelf>().Note.isSelected)
                            {
                                Note.GetComponent<NoteSelf>().Back.color = NoteColor;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records where and how a gesture begins. Any press first hides the note menu. Left and
        /// right presses split by height: below Title and below transform y is the wave strip,
        /// below Title otherwise is the parameter area, and above Title is the piano roll.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            VSEditor.NoteSelfMenu.SetActive(false);
            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    LeftIsDown = true;
                    if (Input.mousePosition.y < Title.position.y)
                    {
                        if (Input.mousePosition.y < transform.position.y)
                        {
                            // Set for every left press in the strip, even with wave editing off,
                            // so OnDrag and OnPointerUp treat the drag as a strip gesture.
                            DownOnWave = true;
                            if (VSEditor.NoteTrackWaveRender.isEdit)
                            {
                                // DownParameterPos is the press in positions; short-handle drags
                                // in OnDrag measure from it.
                                float downScreenX = VSEditor.Mouse2PianoX(Input.mousePosition.x);
                                DownParameterPos = VSEditor.PianoX2Pos(downScreenX);

                                // A double click on a section, not on a handle, inserts a point at
                                // the press position with the y that VSMath.GetValue returns for
                                // that list and position.
                                if (CURLong == null && CURShort == null)
                                {
                                    if (Time.realtimeSinceStartup - LastClickNoteTime < 0.5f && HoverSyllable != null)
                                    {
                                        switch (CURType)
                                        {
                                            case CURType.Self:
                                                // Searches from Count-2 down for the last point left
                                                // of the press; the new point goes right after it.
                                                // Index 0 is never tested, so insertion lies between
                                                // 1 and Count-1 and the first and last points stay
                                                // the ends of the list.
                                                CURIndex = HoverSyllable.points.Count - 2;
                                                while (CURIndex > 0)
                                                {
                                                    if (DownParameterPos > HoverSyllable.points[CURIndex].x)
                                                    {
                                                        break;
                                                    }
                                                    CURIndex--;
                                                }
                                                HoverSyllable.points.Insert(CURIndex + 1, new Vector2(DownParameterPos, VSMath.GetValue(HoverSyllable.points, DownParameterPos)));
                                                break;

                                            case CURType.Tail:
                                                // Same insertion search on the tail list.
                                                CURIndex = HoverSyllable.tailPoints.Count - 2;
                                                while (CURIndex > 0)
                                                {
                                                    if (DownParameterPos > HoverSyllable.tailPoints[CURIndex].x)
                                                    {
                                                        break;
                                                    }
                                                    CURIndex--;
                                                }
                                                HoverSyllable.tailPoints.Insert(CURIndex + 1, new Vector2(DownParameterPos, VSMath.GetValue(HoverSyllable.tailPoints, DownParameterPos)));
                                                break;

                                            case CURType.Head:
                                                // Same insertion search on the head list.
                                                CURIndex = HoverSyllable.headPoints.Count - 2;
                                                while (CURIndex > 0)
                                                {
                                                    if (DownParameterPos > HoverSyllable.headPoints[CURIndex].x)
                                                    {
                                                        break;
                                                    }
                                                    CURIndex--;
                                                }
                                                HoverSyllable.headPoints.Insert(CURIndex + 1, new Vector2(DownParameterPos, VSMath.GetValue(HoverSyllable.headPoints, DownParameterPos)));
                                                break;
                                        }
                                        HoverSyllable.isRendered = false;
                                        CUR.Draw();
                                    }
                                }
                                // Every press with wave editing on updates the click time, so a
                                // double click needs two presses within 0.5 s anywhere in the
                                // strip.
                                LastClickNoteTime = Time.realtimeSinceStartup;
                            }
                        }
                        else
                        {
                            // In anchor mode DownOnParameter stays false, so left drags in the
                            // parameter area edit nothing.
                            if (IsPencil)
                            {
                                DownOnParameter = true;
                                if (DYN.isEdit)
                                {
                                    // Each byte curve starts an empty capture range at the press
                                    // point and records the first sample for OnDrag.
                                    DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                    DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                                }
                                else if (STR.isEdit)
                                {
                                    // STR press: same start state as DYN.
                                    DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                    DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                                }
                                else if (BRI.isEdit)
                                {
                                    // BRI press: same start state.
                                    DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                    DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                                }
                                else if (VOC.isEdit)
                                {
                                    // VOC press: same start state.
                                    DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                    DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                                }
                                else if (BRE.isEdit)
                                {
                                    // BRE press: same start state.
                                    DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                    DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                                }
                                else if (GEN.isEdit)
                                {
                                    // GEN press: same start state.
                                    DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                    DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                                }
                                else if (CUR.isEdit && CUR.isShow)
                                {
                                    // CUR also requires the view to be shown. The press looks for
                                    // an interior point within CUR.size of the cursor in both
                                    // piano x and height.
                                    float downScreenX = VSEditor.Mouse2PianoX(Input.mousePosition.x);
                                    DownParameterPos = VSEditor.PianoX2Pos(downScreenX);
                                    DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);

                                    // The cursor's parameter height is multiplied by this rect
                                    // height and compared with the y values VSMath.ToNormalized
                                    // returns for the same height.
                                    float rectHeight = GetComponent<RectTransform>().rect.height;
                                    if (HoverSyllable != null)
                                    {
                                        float normalizedY;
                                        switch (CURType)
                                        {
                                            case CURType.Self:
                                                List<Vector2> points = VSMath.ToNormalized(HoverSyllable.points, rectHeight);
                                                // Searches from Count-2 down; CURIndex stays 0 if no
                                                // interior point is close enough, and OnDrag then
                                                // moves nothing.
                                                CURIndex = HoverSyllable.points.Count - 2;
                                                while (CURIndex > 0)
                                                {
                                                    float pianoX = VSEditor.Pos2PianoX(HoverSyllable.points[CURIndex].x);
                                                    if (downScreenX > pianoX - CUR.size && downScreenX < pianoX + CUR.size)
                                                    {
                                                        float pointY = points[CURIndex].y;
                                                        normalizedY = VSEditor.Mouse2ParameterR(Input.mousePosition.y) * rectHeight;
                                                        if (normalizedY > pointY - CUR.size && normalizedY < pointY + CUR.size)
                                                            break;
                                                    }
                                                    CURIndex--;
                                                }
                                                break;

                                            case CURType.Tail:
                                                List<Vector2> tailPoints = VSMath.ToNormalized(HoverSyllable.tailPoints, rectHeight);
                                                CURIndex = HoverSyllable.tailPoints.Count - 2;
                                                while (CURIndex > 0)
                                                {
                                                    float pianoX = VSEditor.Pos2PianoX(HoverSyllable.tailPoints[CURIndex].x);
                                                    if (downScreenX > pianoX - CUR.size && downScreenX < pianoX + CUR.size)
                                                    {
                                                        float pointY = tailPoints[CURIndex].y;
                                                        normalizedY = VSEditor.Mouse2ParameterR(Input.mousePosition.y) * rectHeight;
                                                        if (normalizedY > pointY - CUR.size && normalizedY < pointY + CUR.size)
                                                            break;
                                                    }
                                                    CURIndex--;
                                                }
                                                break;

                                            case CURType.Head:
                                                List<Vector2> headPoints = VSMath.ToNormalized(HoverSyllable.headPoints, rectHeight);
                                                CURIndex = HoverSyllable.headPoints.Count - 2;
                                                while (CURIndex > 0)
                                                {
                                                    float pianoX = VSEditor.Pos2PianoX(HoverSyllable.headPoints[CURIndex].x);
                                                    if (downScreenX > pianoX - CUR.size && downScreenX < pianoX + CUR.size)
                                                    {
                                                        float pointY = headPoints[CURIndex].y;
                                                        normalizedY = VSEditor.Mouse2ParameterR(Input.mousePosition.y) * rectHeight;
                                                        if (normalizedY > pointY - CUR.size && normalizedY < pointY + CUR.size)
                                                            break;
                                                    }
                                                    CURIndex--;
                                                }
                                                break;
                                        }
                                        // No point hit and a second press within 0.5 s inserts a
                                        // point at the press x, placed after the last point left
                                        // of it. Its y lies DownR of the way from the first y to
                                        // the last: first 0, last 100 and DownR 0.3 give 30.
                                        if (CURIndex == 0)
                                        {
                                            if (Time.realtimeSinceStartup - LastClickNoteTime < 0.5f)
                                            {
                                                switch (CURType)
                                                {
                                                    case CURType.Self:
                                                        CURIndex = HoverSyllable.points.Count - 2;
                                                        while (CURIndex > 0)
                                                        {
                                                            if (DownParameterPos > HoverSyllable.points[CURIndex].x)
                                                            {
                                                                break;
                                                            }
                                                            CURIndex--;
                                                        }
                                                        HoverSyllable.points.Insert(CURIndex + 1, new Vector2(DownParameterPos, HoverSyllable.points[0].y + DownR * (HoverSyllable.points[HoverSyllable.points.Count - 1].y - HoverSyllable.points[0].y)));
                                                        break;

                                                    case CURType.Tail:
                                                        CURIndex = HoverSyllable.tailPoints.Count - 2;
                                                        while (CURIndex > 0)
                                                        {
                                                            if (DownParameterPos > HoverSyllable.tailPoints[CURIndex].x)
                                                            {
                                                                break;
                                                            }
                                                            CURIndex--;
                                                        }
                                                        HoverSyllable.tailPoints.Insert(CURIndex + 1, new Vector2(DownParameterPos, HoverSyllable.tailPoints[0].y + DownR * (HoverSyllable.tailPoints[HoverSyllable.tailPoints.Count - 1].y - HoverSyllable.tailPoints[0].y)));
                                                        break;

                                                    case CURType.Head:
                                                        CURIndex = HoverSyllable.headPoints.Count - 2;
                                                        while (CURIndex > 0)
                                                        {
                                                            if (DownParameterPos > HoverSyllable.headPoints[CURIndex].x)
                                                            {
                                                                break;
                                                            }
                                                            CURIndex--;
                                                        }
                                                        HoverSyllable.headPoints.Insert(CURIndex + 1, new Vector2(DownParameterPos, HoverSyllable.headPoints[0].y + DownR * (HoverSyllable.headPoints[HoverSyllable.headPoints.Count - 1].y - HoverSyllable.headPoints[0].y)));
                                                        break;
                                                }
                                                HoverSyllable.isRendered = false;
                                                CUR.Draw();
                                            }
                                        }
                                    }
                                    // Updated on every CUR press, hit or not, so the next press is
                                    // measured from this one.
                                    LastClickNoteTime = Time.realtimeSinceStartup;
                                }
                                else if (GWL.isEdit)
                                {
                                    // GWL press: same start state as the other byte curves.
                                    DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                    DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                                }
                                else if (XSY.isEdit)
                                {
                                    // XSY press: same start state.
                                    DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                    DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Presses above Title always clear DownOnParameter, since they edit the
                        // piano roll.
                        DownOnParameter = false;
                        if (PIT.isEdit)
                        {
                            if (IsPencil)
                            {
                                // Pitch pencil: empty capture range at the press and the starting
                                // pitch for the first segment.
                                DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                DownPitch = VSEditor.Mouse2Pitch(Input.mousePosition.y);
                            }
                            else
                            {
                                // While the anchor object is visible, each press adds an anchor.
                                // Otherwise old anchors are cleared, marked as pitch anchors with
                                // isParameter false, which OnAnchorSubmit requires, and the object
                                // is shown.
                                if (Anchor.gameObject.activeSelf)
                                {
                                    DragAnchorIndex = Anchor.InsertAnchor(new Vector2(VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)), VSEditor.Mouse2Pitch(Input.mousePosition.y)));
                                }
                                else
                                {
                                    Anchor.Anchors.Clear(); Anchor.isParameter = false;
                                    DragAnchorIndex = Anchor.InsertAnchor(new Vector2(VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)), VSEditor.Mouse2Pitch(Input.mousePosition.y)));
                                    Anchor.gameObject.SetActive(true);
                                }
                            }
                        }
                        else
                        {
                            // Holding C opens the singer colour panel instead. A second press
                            // within 0.5 s opens lyric input. Otherwise Ctrl toggles the note in
                            // the selection, and a plain press on an unselected note makes it the
                            // only selection; a plain press on a selected note keeps the group so
                            // it can be dragged.
                            if (HoverNote != null)
                            {
                                if (Input.GetKey(KeyCode.C))
                                {
                                    VSEditor.EditTrackPanel = VSEditor.EditTrack.TrackPanel;
                                    VSEditor.SingerColor.SetActive(true);
                                    return;
                                }
                                if (Time.realtimeSinceStartup - LastClickNoteTime < 0.5f)
                                {
                                    VSEditor.InputLyric(HoverNote);
                                }
                                else
                                {
                                    if (VSEditor.Ctrl)
                                    {
                                        if (HoverNote.isSelected)
                                        {
                                            HoverNote.isSelected = false;
                                            HoverNoteSelf.Back.color = VSEditor.EditTrack.Singer.Color;
                                            VSEditor.SelectedNotes.Remove(HoverNote);
                                        }
                                        else
                                        {
                                            HoverNote.isSelected = true;
                                            HoverNoteSelf.Back.color = VSEditor.EditTrack.Singer.SelectedColor;
                                            VSEditor.SelectedNotes.Add(HoverNote);
                                        }
                                    }
                                    else if (!HoverNote.isSelected)
                                    {
                                        VSEditor.DeselectAllNote();
                                        HoverNote.isSelected = true;
                                        HoverNoteSelf.Back.color = VSEditor.EditTrack.Singer.SelectedColor;
                                        VSEditor.SelectedNotes.Add(HoverNote);
                                    }
                                    // Press position and key row are the origin for DeltaPos and
                                    // DeltaPitch during a move.
                                    DownPos = (int)VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    DownPitchIndex = (int)(VSEditor.Mouse2PianoY(Input.mousePosition.y) / VSEditor.PianoKeyHeight);
                                }
                                // The click time is updated only for presses on a note, so the
                                // double-click test for lyrics needs two note presses.
                                LastClickNoteTime = Time.realtimeSinceStartup;
                            }
                            else if (TailStretch != null)
                            {
                                // The press position and a copy of the note are the base for the
                                // tail stretch in LateUpdate.
                                TailStretching = true;
                                DownPos = (int)VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                TempNote = new NoteView(TailStretch);
                            }
                            else if (HeadStretch != null)
                            {
                                // Same start state for a head stretch.
                                HeadStretching = true;
                                DownPos = (int)VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                TempNote = new NoteView(HeadStretch);
                            }
                            else
                            {
                                // On empty space, C opens the piano colour panel. Otherwise a
                                // press above transform y clears the selection and starts a new
                                // zero-length note at the press position and key row, snapped
                                // unless Alt is held, shown as a preview until release.
                                if (Input.GetKey(KeyCode.C))
                                {
                                    VSEditor.PianoColor.SetActive(true);
                                    return;
                                }
                                if (Input.mousePosition.y > transform.position.y)
                                {
                                    VSEditor.DeselectAllNote();
                                    VSEditor.DownNewNotePos = VSEditor.Alt ? (int)VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)) : VSEditor.PianoX2QuantificationPos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                    VSEditor.NewNote = new Note(VSEditor.DownNewNotePos, 0, (Pitch)(int)(VSEditor.Mouse2PianoY(Input.mousePosition.y) / VSEditor.PianoKeyHeight), VSEditor.EditTrack.Singer.DefaultLyric, VSEditor.EditProject.DefaultTrill);
                                    VSEditor.NewNotePreview.SetActive(true);
                                    NewNoting = true;
                                }
                            }
                        }
                    }
                    break;

                case PointerEventData.InputButton.Right:
                    // Right presses use the same regions but erase, delete points or open menus
                    // instead of drawing.
                    RightIsDown = true;
                    if (Input.mousePosition.y < Title.position.y)
                    {
                        if (Input.mousePosition.y < transform.position.y)
                        {
                            DownOnWave = true;
                            if (VSEditor.NoteTrackWaveRender.isEdit)
                            {
                                // A right press on a short handle deletes that point from its list
                                // and redraws; CURShort is cleared so later input does not use the
                                // removed index.
                                if (CURShort != null)
                                {
                                    switch (CURShort.CURType)
                                    {
                                        case CURType.Self:
                                            CURShort.Syllable.points.RemoveAt(CURShort.index);
                                            break;

                                        case CURType.Tail:
                                            CURShort.Syllable.tailPoints.RemoveAt(CURShort.index);
                                            break;

                                        case CURType.Head:
                                            CURShort.Syllable.headPoints.RemoveAt(CURShort.index);
                                            break;
                                    }
                                    CURShort = null;
                                    CUR.Draw();
                                }
                            }
                        }
                        else
                        {
                            // Unlike left presses, right presses register in the parameter area in
                            // both pencil and anchor mode.
                            DownOnParameter = true;
                            if (DYN.isEdit)
                            {
                                // Each byte curve starts an empty erase range at the press.
                                DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                            }
                            else if (STR.isEdit)
                            {
                                DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                            }
                            else if (BRI.isEdit)
                            {
                                DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                            }
                            else if (VOC.isEdit)
                            {
                                DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                            }
                            else if (BRE.isEdit)
                            {
                                DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                            }
                            else if (GEN.isEdit)
                            {
                                DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                            }
                            else if (CUR.isEdit)
                            {
                                // CUR: a right double click on an interior point removes it. The
                                // search matches points the same way as the left press, and index
                                // 0 means none was hit.
                                float downScreenX = VSEditor.Mouse2PianoX(Input.mousePosition.x);
                                DownParameterPos = VSEditor.PianoX2Pos(downScreenX);
                                DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);

                                float rectHeight = GetComponent<RectTransform>().rect.height;
                                if (HoverSyllable != null && Time.realtimeSinceStartup - LastClickNoteTime < 0.5f)
                                {
                                    float normalizedY;
                                    switch (CURType)
                                    {
                                        case CURType.Self:
                                            List<Vector2> points = VSMath.ToNormalized(HoverSyllable.points, rectHeight);
                                            CURIndex = HoverSyllable.points.Count - 2;
                                            while (CURIndex > 0)
                                            {
                                                float pianoX = VSEditor.Pos2PianoX(HoverSyllable.points[CURIndex].x);
                                                if (downScreenX > pianoX - CUR.size && downScreenX < pianoX + CUR.size)
                                                {
                                                    float pointY = points[CURIndex].y;
                                                    normalizedY = VSEditor.Mouse2ParameterR(Input.mousePosition.y) * rectHeight;
                                                    if (normalizedY > pointY - CUR.size && normalizedY < pointY + CUR.size)
                                                        break;
                                                }
                                                CURIndex--;
                                            }
                                            break;

                                        case CURType.Tail:
                                            List<Vector2> tailPoints = VSMath.ToNormalized(HoverSyllable.tailPoints, rectHeight);
                                            CURIndex = HoverSyllable.tailPoints.Count - 2;
                                            while (CURIndex > 0)
                                            {
                                                float pianoX = VSEditor.Pos2PianoX(HoverSyllable.tailPoints[CURIndex].x);
                                                if (downScreenX > pianoX - CUR.size && downScreenX < pianoX + CUR.size)
                                                {
                                                    float pointY = tailPoints[CURIndex].y;
                                                    normalizedY = VSEditor.Mouse2ParameterR(Input.mousePosition.y) * rectHeight;
                                                    if (normalizedY > pointY - CUR.size && normalizedY < pointY + CUR.size)
                                                        break;
                                                }
                                                CURIndex--;
                                            }
                                            break;

                                        case CURType.Head:
                                            List<Vector2> headPoints = VSMath.ToNormalized(HoverSyllable.headPoints, rectHeight);
                                            CURIndex = HoverSyllable.headPoints.Count - 2;
                                            while (CURIndex > 0)
                                            {
                                                float pianoX = VSEditor.Pos2PianoX(HoverSyllable.headPoints[CURIndex].x);
                                                if (downScreenX > pianoX - CUR.size && downScreenX < pianoX + CUR.size)
                                                {
                                                    float pointY = headPoints[CURIndex].y;
                                                    normalizedY = VSEditor.Mouse2ParameterR(Input.mousePosition.y) * rectHeight;
                                                    if (normalizedY > pointY - CUR.size && normalizedY < pointY + CUR.size)
                                                        break;
                                                }
                                                CURIndex--;
                                            }
                                            break;
                                    }
                                    if (CURIndex != 0)
                                    {
                                        switch (CURType)
                                        {
                                            case CURType.Self:
                                                HoverSyllable.points.RemoveAt(CURIndex);
                                                break;

                                            case CURType.Tail:
                                                HoverSyllable.tailPoints.RemoveAt(CURIndex);
                                                break;

                                            case CURType.Head:
                                                HoverSyllable.headPoints.RemoveAt(CURIndex);
                                                break;
                                        }
                                        HoverSyllable.isRendered = false;
                                        CUR.Draw();
                                    }
                                }
                                // Every right press on CUR updates the click time whether or not a
                                // point was removed.
                                LastClickNoteTime = Time.realtimeSinceStartup;
                            }
                            else if (GWL.isEdit)
                            {
                                // GWL right press: same start state as the other byte curves.
                                DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                            }
                            else if (XSY.isEdit)
                            {
                                // XSY right press: same start state.
                                DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                                DownR = VSEditor.Mouse2ParameterR(Input.mousePosition.y);
                            }
                        }
                    }
                    else
                    {
                        DownOnParameter = false;
                        if (PIT.isEdit)
                        {
                            // Pitch mode: right drag will reset PIT, starting from an empty
                            // capture range.
                            DownParameterPos = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                            LeftDrawPos = DownParameterPos; RightDrawPos = DownParameterPos;
                            DownPitch = VSEditor.Mouse2Pitch(Input.mousePosition.y);
                        }
                        else
                        {
                            // A right press on a note selects it if needed and opens its menu. On
                            // empty space away from a stretch edge it records the selection start,
                            // snapped unless Alt is held, with the key row limited to 0..128, and
                            // clears the selection unless Ctrl is held.
                            if (HoverNote != null)
                            {
                                if (!HoverNote.isSelected)
                                {
                                    VSEditor.DeselectAllNote();
                                    HoverNote.isSelected = true;
                                    HoverNoteSelf.Back.color = VSEditor.EditTrack.Singer.SelectedColor;
                                    VSEditor.SelectedNotes.Add(HoverNote);
                                }
                                VSEditor.ShowNoteSelfMenu(HoverNote);
                                DownPos = (int)VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x));
                                DownPitchIndex = (int)(VSEditor.Mouse2PianoY(Input.mousePosition.y) / VSEditor.PianoKeyHeight);
                            }
                            else if (TailStretch == null && HeadStretch == null)
                            {
                                if (Input.GetKey(KeyCode.C))
                                {
                                    VSEditor.PianoColor.SetActive(true);
                                    return;
                                }
                                VSEditor.DownSelectPos = new Vector2(VSEditor.Alt ? VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)) : VSEditor.PianoX2QuantificationPos(VSEditor.Mouse2PianoX(Input.mousePosition.x)), VSMath.LimitRange(VSEditor.Mouse2PianoY(Input.mousePosition.y) / VSEditor.PianoKeyHeight, 0, 128));
                                if (!VSEditor.Ctrl)
                                {
                                    VSEditor.DeselectAllNote();
                                }
                            }
                        }
                    }
                    break;

                case PointerEventData.InputButton.Middle:
                    // Middle only sets the flag; panning is handled through the drag callbacks.
                    MiddleIsDown = true;
                    break;
            }
        }

        /// <summary>
        /// Commits the gesture. Byte and pitch curves get an undo handle built from the captured
        /// originals and, for left drags, the new values over the same cells; then the affected
        /// range is redrawn or re-rendered. The region flags are cleared at the end for every
        /// button.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    LeftIsDown = false;
                    if (DownOnParameter)
                    {
                        if (DYN.isEdit)
                        {
                            // originBytes starts at ceil(LeftDrawPos) with one entry per touched
                            // cell, so GetRange with the same count reads the new values over the
                            // same cells. The list is cleared right after, so the handle is given
                            // VSMath.Clone(originBytes) rather than the list itself.
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawDYNHandle(VSMath.Clone(originBytes), VSEditor.EditTrack.DYN.GetRange(index, originBytes.Count), index, VSEditor.EditTrack);
                            originBytes.Clear();

                            VSEditor.NoteTrackWaveRender.Draw();
                        }
                        else if (STR.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawSTRHandle(VSMath.Clone(originBytes), VSEditor.EditTrack.STR.GetRange(index, originBytes.Count), index, VSEditor.EditTrack);
                            originBytes.Clear();
                            // STR, BRI, GEN and XSY re-render through CorrectRender from the
                            // truncated left to the rounded-up right position; DYN, VOC and BRE
                            // redraw NoteTrackWaveRender instead.
                            VSEditor.EditTrack.CorrectRender((int)LeftDrawPos, Mathf.CeilToInt(RightDrawPos));
                        }
                        else if (BRI.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawBRIHandle(VSMath.Clone(originBytes), VSEditor.EditTrack.BRI.GetRange(index, originBytes.Count), index, VSEditor.EditTrack);
                            originBytes.Clear();
                            VSEditor.EditTrack.CorrectRender((int)LeftDrawPos, Mathf.CeilToInt(RightDrawPos));
                        }
                        else if (VOC.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawVOCHandle(VSMath.Clone(originBytes), VSEditor.EditTrack.VOC.GetRange(index, originBytes.Count), index, VSEditor.EditTrack);
                            originBytes.Clear();

                            VSEditor.NoteTrackWaveRender.Draw();
                        }
                        else if (BRE.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawBREHandle(VSMath.Clone(originBytes), VSEditor.EditTrack.BRE.GetRange(index, originBytes.Count), index, VSEditor.EditTrack);
                            originBytes.Clear();
                            VSEditor.NoteTrackWaveRender.Draw();
                        }
                        else if (GEN.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawGENHandle(VSMath.Clone(originBytes), VSEditor.EditTrack.GEN.GetRange(index, originBytes.Count), index, VSEditor.EditTrack);
                            originBytes.Clear();
                            VSEditor.EditTrack.CorrectRender((int)LeftDrawPos, Mathf.CeilToInt(RightDrawPos));
                        }
                        else if (CUR.isEdit)
                        {
                            // CUR release pauses the track, clears the render flags of the long
                            // handle's syllables, then decrements EditTrack.Runable.
                            VSEditor.EditTrack.Pause();
                            if (CURLong != null)
                            {
                                if (CURLong.LeftSyllable != null)
                                {
                                    CURLong.LeftSyllable.isRendered = false;
                                }
                                if (CURLong.RightSyllable != null)
                                {
                                    CURLong.RightSyllable.IsRendered = false;
                                }
                            }
                            VSEditor.EditTrack.Runable--;
                        }
                        else if (GWL.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawGWLHandle(VSMath.Clone(originBytes), VSEditor.EditTrack.GWL.GetRange(index, originBytes.Count), index, VSEditor.EditTrack);
                            originBytes.Clear();

                            // GWL also recomputes frequency over the project indices covering the
                            // range before re-rendering, the same as pitch.
                            int leftIndex = VSEditor.EditProject.Pos2Index((int)LeftDrawPos), rightIndex = VSEditor.EditProject.Pos2Index(Mathf.CeilToInt(RightDrawPos));
                            VSEditor.EditTrack.ReFrequency(leftIndex, rightIndex);
                            VSEditor.EditTrack.CorrectRender((int)LeftDrawPos, Mathf.CeilToInt(RightDrawPos));
                        }
                        else if (XSY.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawXSYHandle(VSMath.Clone(originBytes), VSEditor.EditTrack.XSY.GetRange(index, originBytes.Count), index, VSEditor.EditTrack);
                            originBytes.Clear();
                            VSEditor.EditTrack.CorrectRender((int)LeftDrawPos, Mathf.CeilToInt(RightDrawPos));
                        }
                    }
                    else if (DownOnWave)
                    {
                        if (VSEditor.NoteTrackWaveRender.isEdit)
                        {
                            // Wave-strip release: same pause and flag clearing for a long handle,
                            // or clears the short handle's syllable flag, then decrements Runable.
                            VSEditor.EditTrack.Pause();
                            if (CURLong != null)
                            {
                                if (CURLong.LeftSyllable != null)
                                {
                                    CURLong.LeftSyllable.isRendered = false;
                                }
                                if (CURLong.RightSyllable != null)
                                {
                                    CURLong.RightSyllable.IsRendered = false;
                                }
                            }
                            else if (CURShort != null)
                            {
                                CURShort.Syllable.isRendered = false;
                            }
                            VSEditor.EditTrack.Runable--;
                        }
                    }
                    else
                    {
                        if (PIT.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            // Same undo construction as the byte curves, using originShorts and
                            // PIT.
                            new DrawPITHandle(VSMath.Clone(originShorts), VSEditor.EditTrack.PIT.GetRange(index, originShorts.Count), index, VSEditor.EditTrack);
                            originShorts.Clear();

                            // Pitch changes recompute frequency over the project indices covering
                            // the drawn range before re-rendering it.
                            int leftIndex = VSEditor.EditProject.Pos2Index((int)LeftDrawPos), rightIndex = VSEditor.EditProject.Pos2Index(Mathf.CeilToInt(RightDrawPos));
                            VSEditor.EditTrack.ReFrequency(leftIndex, rightIndex);
                            VSEditor.EditTrack.CorrectRender((int)LeftDrawPos, Mathf.CeilToInt(RightDrawPos));
                        }
                        if (NewNoting)
                        {
                            // A click without drag leaves duration 0 and no note is inserted; the
                            // preview is hidden either way.
                            if (VSEditor.NewNote.duration != 0)
                            {
                                VSEditor.EditTrack.InsertNote(VSEditor.NewNote);
                                new NewNoteHandle(VSEditor.NewNote);
                                VSEditor.EditTrack.TrackBox.Draw();
                                VSEditor.PianoWindowRender.DrawNotes();
                            }
                            VSEditor.NewNotePreview.SetActive(false);
                            NewNoting = false;
                        }
                        if (NoteMoving)
                        {
                            // Notes are removed, shifted with the same limits as the preview
                            // (pitch 0..127, position at least 0), and inserted again together. A
                            // drag that ends where it began changes nothing.
                            if (DeltaPos != 0 || DeltaPitch != 0)
                            {
                                VSEditor.EditTrack.RemoveNotes(VSEditor.SelectedNotes);
                                for (int i = 0; i < VSEditor.SelectedNotes.Count; i++)
                                {
                                    VSEditor.SelectedNotes[i].pitch = (Pitch)VSMath.LimitRange((int)VSEditor.SelectedNotes[i].pitch + DeltaPitch, 0, 127);
                                    VSEditor.SelectedNotes[i].pos = Math.Max(VSEditor.SelectedNotes[i].pos + DeltaPos, 0);
                                }
                                VSEditor.EditTrack.InsertNotes(VSEditor.SelectedNotes);
                            }
                            // Previews are cleared and both note layers redrawn whether or not the
                            // notes moved.
                            PreviewNotes.Clear();
                            VSEditor.PianoWindowRender.DrawNotes();
                            VSEditor.PianoWindowRender.DrawPreviewNotes();
                            VSEditor.EditTrack.TrackBox.Draw();
                            NoteMoving = false;
                        }
                        if (TailStretching)
                        {
                            // Stretched notes are removed and inserted again so the track list
                            // takes the new pos and duration.
                            VSEditor.EditTrack.RemoveNote(TailStretch);
                            VSEditor.EditTrack.InsertNote(TailStretch);
                            TailStretching = false;
                            VSEditor.PianoWindowRender.DrawNotes();
                        }
                        if (HeadStretching)
                        {
                            VSEditor.EditTrack.RemoveNote(HeadStretch);
                            VSEditor.EditTrack.InsertNote(HeadStretch);
                            HeadStretching = false;
                            VSEditor.PianoWindowRender.DrawNotes();
                        }
                    }
                    break;

                case PointerEventData.InputButton.Right:
                    RightIsDown = false;
                    if (DownOnParameter)
                    {
                        if (DYN.isEdit)
                        {
                            // Right release builds the undo handle with null for the new values,
                            // after the same capture as a draw.
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawDYNHandle(VSMath.Clone(originBytes), null, index, VSEditor.EditTrack);
                            originBytes.Clear();
                            VSEditor.NoteTrackWaveRender.Draw();
                        }
                        else if (STR.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawSTRHandle(VSMath.Clone(originBytes), null, index, VSEditor.EditTrack);
                            originBytes.Clear();
                            VSEditor.EditTrack.CorrectRender((int)LeftDrawPos, Mathf.CeilToInt(RightDrawPos));
                        }
                        else if (BRI.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawBRIHandle(VSMath.Clone(originBytes), null, index, VSEditor.EditTrack);
                            originBytes.Clear();
                            VSEditor.EditTrack.CorrectRender((int)LeftDrawPos, Mathf.CeilToInt(RightDrawPos));
                        }
                        else if (VOC.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawVOCHandle(VSMath.Clone(originBytes), null, index, VSEditor.EditTrack);
                            originBytes.Clear();
                            VSEditor.NoteTrackWaveRender.Draw();
                        }
                        else if (BRE.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawBREHandle(VSMath.Clone(originBytes), null, index, VSEditor.EditTrack);
                            originBytes.Clear();
                            VSEditor.NoteTrackWaveRender.Draw();
                        }
                        else if (GEN.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawGENHandle(VSMath.Clone(originBytes), null, index, VSEditor.EditTrack);
                            originBytes.Clear();
                            VSEditor.EditTrack.CorrectRender((int)LeftDrawPos, Mathf.CeilToInt(RightDrawPos));
                        }
                        else if (CUR.isEdit)
                        {
                            // CUR right release does the same pause, flag clearing and Runable
                            // decrement as the left release.
                            VSEditor.EditTrack.Pause();
                            if (CURLong != null)
                            {
                                if (CURLong.LeftSyllable != null)
                                {
                                    CURLong.LeftSyllable.isRendered = false;
                                }
                                if (CURLong.RightSyllable != null)
                                {
                                    CURLong.RightSyllable.IsRendered = false;
                                }
                            }
                            VSEditor.EditTrack.Runable--;
                        }
                        else if (GWL.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            // GWL erase also recomputes frequency over the range before
                            // re-rendering.
                            new DrawGWLHandle(VSMath.Clone(originBytes), null, index, VSEditor.EditTrack);
                            originBytes.Clear();

                            int leftIndex = VSEditor.EditProject.Pos2Index((int)LeftDrawPos), rightIndex = VSEditor.EditProject.Pos2Index(Mathf.CeilToInt(RightDrawPos));
                            VSEditor.EditTrack.ReFrequency(leftIndex, rightIndex);
                            VSEditor.EditTrack.CorrectRender((int)LeftDrawPos, Mathf.CeilToInt(RightDrawPos));
                        }
                        else if (XSY.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            new DrawXSYHandle(VSMath.Clone(originBytes), null, index, VSEditor.EditTrack);
                            originBytes.Clear();
                            VSEditor.EditTrack.CorrectRender((int)LeftDrawPos, Mathf.CeilToInt(RightDrawPos));
                        }
                    }
                    else if (!DownOnWave)
                    {
                        if (PIT.isEdit)
                        {
                            int index = Mathf.CeilToInt(LeftDrawPos);
                            // Pitch erase: undo handle with null new values, then frequency and
                            // render updates over the range.
                            new DrawPITHandle(VSMath.Clone(originShorts), null, index, VSEditor.EditTrack);
                            originShorts.Clear();

                            int leftIndex = VSEditor.EditProject.Pos2Index((int)LeftDrawPos), rightIndex = VSEditor.EditProject.Pos2Index(Mathf.CeilToInt(RightDrawPos));
                            VSEditor.EditTrack.ReFrequency(leftIndex, rightIndex);
                            VSEditor.EditTrack.CorrectRender((int)LeftDrawPos, Mathf.CeilToInt(RightDrawPos));
                        }
                        if (IsSelecting)
                        {
                            // UPSelectPos is stored from the release point, snapped unless Alt is
                            // held.
                            VSEditor.UPSelectPos = (int)(VSEditor.Alt ? VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(Input.mousePosition.x)) : VSEditor.PianoX2QuantificationPos(VSEditor.Mouse2PianoX(Input.mousePosition.x)));
                            // The box's screen edges are converted back to positions, so s and e
                            // match what was shown.
                            float s = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(VSEditor.NoteSelect.position.x));
                            float e = VSEditor.PianoX2Pos(VSEditor.Mouse2PianoX(VSEditor.NoteSelect.position.x + VSEditor.NoteSelect.sizeDelta.x * VSEditor.CanvasScaler.scaleFactor));
                            int i = 0;
                            // Skips notes that end at or before s; the loops below continue from
                            // the first note reaching past it.
                            for (; i < VSEditor.EditTrack.Notes.Count; i++)
                            {
                                if (VSEditor.EditTrack.Notes[i].pos + VSEditor.EditTrack.Notes[i].duration > s) break;
                            }
                            if (VSEditor.Shift)
                            {
                                // The lower bound is one row below the box's bottom row, so a note
                                // on that row passes the strict greater-than test.
                                float StartNoteY = VSEditor.Mouse2PianoY(VSEditor.NoteSelect.position.y) / VSEditor.PianoKeyHeight - 1;
                                float EndNoteY = VSEditor.Mouse2PianoY(VSEditor.NoteSelect.position.y + VSEditor.NoteSelect.sizeDelta.y * VSEditor.CanvasScaler.scaleFactor) / VSEditor.PianoKeyHeight;
                                for (; i < VSEditor.EditTrack.Notes.Count; i++)
                                {
                                    Note note = VSEditor.EditTrack.Notes[i];
                                    // Stops at the first note starting at or after e; already
                                    // selected notes are skipped so none is added twice.
                                    if (note.pos >= e) break;
                                    if (note.isSelected) continue;
                                    if ((int)note.pitch < EndNoteY && (int)note.pitch > StartNoteY)
                                    {
                                        note.isSelected = true;
                                        VSEditor.SelectedNotes.Add(note);
                                    }
                                }
                            }
                            else
                            {
                                // Time-only selection: every note in the range is selected
                                // regardless of pitch.
                                for (; i < VSEditor.EditTrack.Notes.Count; i++)
                                {
                                    Note note = VSEditor.EditTrack.Notes[i];
                                    if (note.pos >= e) break;
                                    if (note.isSelected) continue;
                                    note.isSelected = true;
                                    VSEditor.SelectedNotes.Add(note);
                                }
                            }
                            // The box is hidden and IsSelecting cleared, ending the gesture.
                            VSEditor.NoteSelect.gameObject.SetActive(false);
                            IsSelecting = false;
                        }
                    }
                    break;

                case PointerEventData.InputButton.Middle:
                    MiddleIsDown = false;
                    break;
            }
            // Cleared for every button, including middle, so the next press sets the region
            // afresh.
            DownOnParameter = false;
            DownOnWave = false;
        }

        /// <summary>
        /// Applies the dropdown's sample to the edited connection. A Tail connection sets the left
        /// syllable's next symbol from its syllable plus a trailing space. A connection with no
        /// left syllable sets the right syllable's symbol from a space plus its syllable. Inner
        /// connections use both syllables joined by a space and give the same index to both sides.
        /// </summary>
        public void OnSampleChooseChange()
        {
            if (isSampleUser)
            {
                if (EditSample.Connect.CURType == CURType.Tail)
                {
                    EditSample.Connect.LeftSyllable.nextSymbolIndex = VSEditor.EditTrack.Singer.GetSymbolIndex(SampleChoose.options[SampleChoose.value].text, EditSample.Connect.LeftSyllable.syllable + " ");
                    EditSample.Connect.LeftSyllable.ReCUR();
                }
                else if (EditSample.Connect.LeftSyllable == null)
                {
                    EditSample.Connect.RightSyllable.symbolIndex = VSEditor.EditTrack.Singer.GetSymbolIndex(SampleChoose.options[SampleChoose.value].text, " " + EditSample.Connect.RightSyllable.syllable);
                    EditSample.Connect.RightSyllable.ReCUR();
                }
                else
                {
                    // An inner connection without a right syllable looks up only the left syllable
                    // plus a space, and only the left side is recomputed.
                    if (EditSample.Connect.RightSyllable == null)
                    {
                        EditSample.Connect.LeftSyllable.nextSymbolIndex = VSEditor.EditTrack.Singer.GetSymbolIndex(SampleChoose.options[SampleChoose.value].text, EditSample.Connect.LeftSyllable.syllable + " ");
                    }
                    else
                    {
                        SymbolIndex symbolIndex = VSEditor.EditTrack.Singer.GetSymbolIndex(SampleChoose.options[SampleChoose.value].text, EditSample.Connect.LeftSyllable.syllable + " " + EditSample.Connect.RightSyllable.syllable);
                        EditSample.Connect.LeftSyllable.nextSymbolIndex = symbolIndex;
                        EditSample.Connect.RightSyllable.symbolIndex = symbolIndex;
                        EditSample.Connect.RightSyllable.ReCUR();
                    }
                    EditSample.Connect.LeftSyllable.ReCUR();
                }
                // Both curve views are redrawn once after any change.
                CUR.Draw();
                XSY.Draw();
            }
        }

        /// <summary>
        /// Empty input resets the connection to the symbol found from the syllables and clears the
        /// custom symbol text, unless the shown symbol is "-". Non-empty input is applied only if
        /// it differs from the shown text and GetSymbolIndex does not return BlankSymbolIndex; a
        /// failed lookup returns without redrawing.
        /// </summary>
        public void OnSymbolInputEnd()
        {
            // The field is hidden first, so it closes even when nothing is applied.
            SymbolInput.gameObject.SetActive(false);
            if (SymbolInput.text == "")
            {
                if (EditSample.SymbolText.text == "-")
                {
                    return;
                }
                // Reset paths use EditSample.Connect.sample with the same syllable keys as
                // OnSampleChooseChange, and set the custom symbol to null.
                if (EditSample.Connect.CURType == CURType.Tail)
                {
                    EditSample.Connect.LeftSyllable.nextSymbolIndex = VSEditor.EditTrack.Singer.GetSymbolIndex(EditSample.Connect.sample, EditSample.Connect.LeftSyllable.syllable + " ");
                    EditSample.Connect.LeftSyllable.nextSymbol = null;
                    EditSample.Connect.LeftSyllable.ReCUR();
                }
                else if (EditSample.Connect.LeftSyllable == null)
                {
                    EditSample.Connect.RightSyllable.symbolIndex = VSEditor.EditTrack.Singer.GetSymbolIndex(EditSample.Connect.sample, " " + EditSample.Connect.RightSyllable.syllable);
                    EditSample.Connect.RightSyllable.symbol = null;
                    EditSample.Connect.RightSyllable.ReCUR();
                }
                else
                {
                    if (EditSample.Connect.RightSyllable == null)
                    {
                        EditSample.Connect.LeftSyllable.nextSymbolIndex = VSEditor.EditTrack.Singer.GetSymbolIndex(EditSample.Connect.sample, EditSample.Connect.LeftSyllable.syllable + " ");
                        EditSample.Connect.LeftSyllable.nextSymbol = null;
                    }
                    else
                    {
                        SymbolIndex symbolIndex = VSEditor.EditTrack.Singer.GetSymbolIndex(EditSample.Connect.sample, EditSample.Connect.LeftSyllable.syllable + " " + EditSample.Connect.RightSyllable.syllable);
                        EditSample.Connect.LeftSyllable.nextSymbolIndex = symbolIndex;
                        EditSample.Connect.RightSyllable.symbolIndex = symbolIndex;
                        EditSample.Connect.RightSyllable.symbol = null;
                        EditSample.Connect.RightSyllable.ReCUR();
                    }
                    EditSample.Connect.LeftSyllable.ReCUR();
                }
            }
            else
            {
                if (EditSample.SymbolText.text == SymbolInput.text)
                {
                    return;
                }
                // Typed symbols are looked up by the text itself, not by the syllables.
                if (EditSample.Connect.CURType == CURType.Tail)
                {
                    SymbolIndex symbolIndex = VSEditor.EditTrack.Singer.GetSymbolIndex(EditSample.Connect.sample, SymbolInput.text);
                    if (symbolIndex != SymbolIndex.BlankSymbolIndex)
                    {
                        EditSample.Connect.LeftSyllable.nextSymbolIndex = symbolIndex;
                        EditSample.Connect.LeftSyllable.nextSymbol = SymbolInput.text;
                        EditSample.Connect.LeftSyllable.ReCUR();
                    }
                    else
                    {
                        return;
                    }
                }
                else if (EditSample.Connect.LeftSyllable == null)
                {
                    SymbolIndex symbolIndex = VSEditor.EditTrack.Singer.GetSymbolIndex(EditSample.Connect.sample, SymbolInput.text);
                    if (symbolIndex != SymbolIndex.BlankSymbolIndex)
                    {
                        EditSample.Connect.RightSyllable.symbolIndex = symbolIndex;
                        EditSample.Connect.RightSyllable.symbol = SymbolInput.text;
                        EditSample.Connect.RightSyllable.ReCUR();
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    if (EditSample.Connect.RightSyllable == null)
                    {
                        SymbolIndex symbolIndex = VSEditor.EditTrack.Singer.GetSymbolIndex(EditSample.Connect.sample, SymbolInput.text);
                        if (symbolIndex != SymbolIndex.BlankSymbolIndex)
                        {
                            EditSample.Connect.LeftSyllable.nextSymbolIndex = symbolIndex;
                            EditSample.Connect.LeftSyllable.nextSymbol = SymbolInput.text;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        SymbolIndex symbolIndex = VSEditor.EditTrack.Singer.GetSymbolIndex(EditSample.Connect.sample, SymbolInput.text);
                        if (symbolIndex != SymbolIndex.BlankSymbolIndex)
                        {
                            EditSample.Connect.LeftSyllable.nextSymbolIndex = symbolIndex;
                            EditSample.Connect.RightSyllable.symbolIndex = symbolIndex;
                            EditSample.Connect.RightSyllable.symbol = SymbolInput.text;
                            EditSample.Connect.RightSyllable.ReCUR();
                        }
                        else
                        {
                            return;
                        }
                    }
                    // Shared by both inner cases, so the left syllable is recomputed only after a
                    // successful lookup.
                    EditSample.Connect.LeftSyllable.ReCUR();
                }
            }
            // Reached only when something was applied; the early returns skip the redraw.
            CUR.Draw();
            XSY.Draw();
        }

        public void OnAnchorSubmit()
        {
            // This needs at least two anchors from pitch mode. Cells from the ceiling of the first
            // anchor's x up to, but not including, the truncated last x are rewritten; for
            // example, anchors at 10.5 and 20.7 cover cells 11 to 19; both ends are kept within
            // the curves, 0 to VSEditor.Duration. Original values are copied first for the undo
            // record. New values use the same hundredth offset from the track pitch as pencil
            // drawing.
            if (!Anchor.isParameter && Anchor.Anchors.Count > 1)
            {

                LeftDrawPos = VSMath.LimitRange(Anchor.Anchors[0].x, 0, VSEditor.Duration);
                RightDrawPos = VSMath.LimitRange(Anchor.Anchors[Anchor.Anchors.Count - 1].x, 0, VSEditor.Duration);
                // LeftDrawPos and RightDrawPos are reused so the frequency and render calls below
                // cover the anchor range like a pencil stroke.
                int index = Mathf.CeilToInt(LeftDrawPos);
                List<short> original = new List<short>();
                List<float> x = new List<float>();
                for (int i = index; i < (int)RightDrawPos; i++)
                {
                    original.Add(VSEditor.EditTrack.PIT[i]);
                    x.Add(i);
                }
                // VSMath.HermiteLerp receives the anchors and the cell positions and returns one
                // pitch per cell, indexed like x.
                List<float> pitchs = VSMath.HermiteLerp(Anchor.Anchors, x, 0, 0);
                for (int i = 0; i < x.Count; i++)
                {
                    VSEditor.EditTrack.PIT[i + index] = (short)(100 * pitchs[i] - VSEditor.EditTrack.pitch[VSEditor.EditProject.Pos2Index(i + index)]);
                }
                // The undo handle gets the originals and the newly written values over the same
                // cells.
                new DrawPITHandle(original, VSEditor.EditTrack.PIT.GetRange(index, original.Count), index, VSEditor.EditTrack);

                int leftIndex = VSEditor.EditProject.Pos2Index((int)LeftDrawPos), rightIndex = VSEditor.EditProject.Pos2Index(Mathf.CeilToInt(RightDrawPos));
                VSEditor.EditTrack.ReFrequency(leftIndex, rightIndex);
                VSEditor.EditTrack.CorrectRender((int)LeftDrawPos, Mathf.CeilToInt(RightDrawPos));
                PIT.Draw();
            }
            // The anchor object is hidden whether or not anything was applied, so the next
            // anchor-mode press starts a new set.
            Anchor.gameObject.SetActive(false);
        }

        /// <summary>
        /// Reads the toggle. Writes are ignored while left or right is held, so the mode cannot
        /// change in the middle of a gesture.
        /// </summary>
        public bool IsPencil { get => isPencil.isOn; set { if (!LeftIsDown && !RightIsDown) isPencil.isOn = value; } }

        /// <summary>
        /// Cancels any anchor operation through the plugin's Cancel event, then sets the label for
        /// the new mode and shows the anchor shape only in anchor mode.
        /// </summary>
        public void OnDrawModeChange()
        {
            VSPlugin.AnchorPlugin.Cancel.Invoke();
            if (IsPencil)
            {
                DrawMode.text = "模式：手绘";
                VSEditor.AnchorShape.gameObject.SetActive(false);
            }
            else
            {
                DrawMode.text = "模式：锚点";
                VSEditor.AnchorShape.gameObject.SetActive(true);
            }
        }

        public void OnTitleMove()
        {
            // Title's height above the viewport, in canvas units, as a fraction of ParameterArea's
            // height. A title 200 screen pixels up with scale 2 and area height 400 gives 0.25.
            float tip = (Title.position.y - viewport.position.y) / VSEditor.CanvasScaler.scaleFactor / ParameterArea.GetComponent<RectTransform>().rect.height;
            // Using the fraction as anchors keeps the divider at the same relative height when the
            // area is resized.
            ParameterWindow.anchorMax = new Vector2(1, tip);
            ParameterWindow.sizeDelta = Vector2.zero;
            Title.anchorMin = new Vector2(0, tip);
            Title.anchorMax = new Vector2(1, tip);
            Title.anchoredPosition = Vector2.zero;
            CUR.Draw();
        }

        /// <summary>
        /// Updates the header for the parameter in edit mode and brings its view to the front with
        /// Show on. CUR has no default value, so the info line is hidden and the method returns
        /// early. Edit is shown only for GEN.
        /// </summary>
        public void SetParameterText()
        {
            if (GEN.isEdit)
            {
                Edit.SetActive(true);
            }
            else
            {
                Edit.SetActive(false);
            }
            if (CUR.isEdit)
            {
                ParameterName.text = "曲线";
                ParameterInfo.gameObject.SetActive(false);
                DefaultValue.text = "";
                CUR.transform.SetAsLastSibling();
                CUR.Show.isOn = true;
                return;
            }
            // Every parameter but CUR shows its track default, read when this runs.
            ParameterInfo.gameObject.SetActive(true);
            if (DYN.isEdit)
            {
                ParameterName.text = "动态";
                DefaultValue.text = VSEditor.EditTrack.DefaultDYN.ToString();
                DYN.transform.SetAsLastSibling();
                DYN.Show.isOn = true;
            }
            else if (STR.isEdit)
            {
                ParameterName.text = "张力";
                DefaultValue.text = VSEditor.EditTrack.DefaultSTR.ToString();
                STR.transform.SetAsLastSibling();
                STR.Show.isOn = true;
            }
            else if (BRI.isEdit)
            {
                ParameterName.text = "明亮";
                DefaultValue.text = VSEditor.EditTrack.DefaultBRI.ToString();
                BRI.transform.SetAsLastSibling();
                BRI.Show.isOn = true;
            }
            else if (VOC.isEdit)
            {
                ParameterName.text = "发声";
                DefaultValue.text = VSEditor.EditTrack.DefaultVOC.ToString();
                VOC.transform.SetAsLastSibling();
                VOC.Show.isOn = true;
            }
            else if (BRE.isEdit)
            {
                ParameterName.text = "气声";
                DefaultValue.text = VSEditor.EditTrack.DefaultBRE.ToString();
                BRE.transform.SetAsLastSibling();
                BRE.Show.isOn = true;
            }
            else if (GEN.isEdit)
            {
                ParameterName.text = "声线";
                DefaultValue.text = VSEditor.EditTrack.DefaultGEN.ToString();
                GEN.transform.SetAsLastSibling();
                GEN.Show.isOn = true;
            }
            else if (GWL.isEdit)
            {
                ParameterName.text = "怒音";
                DefaultValue.text = VSEditor.EditTrack.DefaultGWL.ToString();
                GWL.transform.SetAsLastSibling();
                GWL.Show.isOn = true;
            }
            else if (XSY.isEdit)
            {
                ParameterName.text = "音素";
                DefaultValue.text = VSEditor.EditTrack.DefaultXSY.ToString();
                XSY.transform.SetAsLastSibling();
                XSY.Show.isOn = true;
            }
        }

        /// <summary>
        /// The GEN editor can only open while GEN is in edit mode.
        /// </summary>
        public void OnEidtOpen()
        {
            if (GEN.isEdit)
            {
                GENEditor.SetActive(true);
            }
        }

        /// <summary>
        /// Snapshots the whole active curve into origin. It must run before DefaultParameterOffset
        /// is set, which reads origin by cell index.
        /// </summary>
        public void OnValueGet()
        {
            if (DYN.isEdit)
            {
                origin = VSEditor.EditTrack.DYN.ToArray();
            }
            else if (STR.isEdit)
            {
                origin = VSEditor.EditTrack.STR.ToArray();
            }
            else if (BRI.isEdit)
            {
                origin = VSEditor.EditTrack.BRI.ToArray();
            }
            else if (BRE.isEdit)
            {
                origin = VSEditor.EditTrack.BRE.ToArray();
            }
            else if (VOC.isEdit)
            {
                origin = VSEditor.EditTrack.VOC.ToArray();
            }
            else if (GEN.isEdit)
            {
                origin = VSEditor.EditTrack.GEN.ToArray();
            }
            else if (GWL.isEdit)
            {
                origin = VSEditor.EditTrack.GWL.ToArray();
            }
            else if (XSY.isEdit)
            {
                origin = VSEditor.EditTrack.XSY.ToArray();
            }
        }

        /// <summary>
        /// Live preview. Each cell becomes its snapshot value plus the truncated offset, limited to
        /// 0..255, and the label shows the default plus the offset. Origin 250 with offset 10.7
        /// gives 255; a default of 64 shows 74. Only the view is redrawn; the default itself
        /// changes in OnValueSubmit.
        /// </summary>
        public float DefaultParameterOffset
        {
            get => offset;
            set
            {
                offset = value;
                if (DYN.isEdit)
                {
                    DefaultValue.text = ((byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultDYN, 0, 255)).ToString();
                    for (int i = 0; i < VSEditor.EditTrack.DYN.Count; i++)
                    {
                        VSEditor.EditTrack.DYN[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                    }
                    DYN.Draw();
                    VSEditor.NoteTrackWaveRender.Draw();
                }
                else if (STR.isEdit)
                {
                    // STR preview, same arithmetic.
                    DefaultValue.text = ((byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultSTR, 0, 255)).ToString();
                    for (int i = 0; i < VSEditor.EditTrack.STR.Count; i++)
                    {
                        VSEditor.EditTrack.STR[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                    }
                    STR.Draw();
                }
                else if (BRI.isEdit)
                {
                    // BRI preview, same arithmetic.
                    DefaultValue.text = ((byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultBRI, 0, 255)).ToString();
                    for (int i = 0; i < VSEditor.EditTrack.BRI.Count; i++)
                    {
                        VSEditor.EditTrack.BRI[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                    }
                    BRI.Draw();
                }
                else if (BRE.isEdit)
                {
                    // BRE preview, same arithmetic, also redrawing NoteTrackWaveRender.
                    DefaultValue.text = ((byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultBRE, 0, 255)).ToString();
                    for (int i = 0; i < VSEditor.EditTrack.BRE.Count; i++)
                    {
                        VSEditor.EditTrack.BRE[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                    }
                    BRE.Draw();
                    VSEditor.NoteTrackWaveRender.Draw();
                }
                else if (VOC.isEdit)
                {
                    // VOC preview, same arithmetic, also redrawing NoteTrackWaveRender.
                    DefaultValue.text = ((byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultVOC, 0, 255)).ToString();
                    for (int i = 0; i < VSEditor.EditTrack.VOC.Count; i++)
                    {
                        VSEditor.EditTrack.VOC[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                    }
                    VOC.Draw();
                    VSEditor.NoteTrackWaveRender.Draw();
                }
                else if (GEN.isEdit)
                {
                    // GEN preview, same arithmetic.
                    DefaultValue.text = ((byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultGEN, 0, 255)).ToString();
                    for (int i = 0; i < VSEditor.EditTrack.GEN.Count; i++)
                    {
                        VSEditor.EditTrack.GEN[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                    }
                    GEN.Draw();
                }
                else if (GWL.isEdit)
                {
                    // GWL preview, same arithmetic.
                    DefaultValue.text = ((byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultGWL, 0, 255)).ToString();
                    for (int i = 0; i < VSEditor.EditTrack.GWL.Count; i++)
                    {
                        VSEditor.EditTrack.GWL[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                    }
                    GWL.Draw();
                }
                else if (XSY.isEdit)
                {
                    // XSY preview, same arithmetic.
                    DefaultValue.text = ((byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultXSY, 0, 255)).ToString();
                    for (int i = 0; i < VSEditor.EditTrack.XSY.Count; i++)
                    {
                        VSEditor.EditTrack.XSY[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                    }
                    XSY.Draw();
                }
            }
        }

        /// <summary>
        /// Makes the offset permanent: the default is shifted by it and the curve is recomputed
        /// from origin once more. STR, BRI, GEN, GWL and XSY then call ReAllRender; DYN, BRE and
        /// VOC redraw NoteTrackWaveRender. No undo handle is made here.
        /// </summary>
        public void OnValueSubmit()
        {
            if (DYN.isEdit)
            {
                VSEditor.EditTrack.DefaultDYN = (byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultDYN, 0, 255);
                for (int i = 0; i < VSEditor.EditTrack.DYN.Count; i++)
                {
                    VSEditor.EditTrack.DYN[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                }
                DYN.Draw();
                VSEditor.NoteTrackWaveRender.Draw();
            }
            else if (STR.isEdit)
            {
                // STR: default shifted and clamped, cells recomputed from origin, then the whole
                // track re-rendered.
                VSEditor.EditTrack.DefaultSTR = (byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultSTR, 0, 255);
                for (int i = 0; i < VSEditor.EditTrack.STR.Count; i++)
                {
                    VSEditor.EditTrack.STR[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                }
                STR.Draw();
                VSEditor.EditTrack.ReAllRender();
            }
            else if (BRI.isEdit)
            {
                // BRI: same as STR, ending in ReAllRender.
                VSEditor.EditTrack.DefaultBRI = (byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultBRI, 0, 255);
                for (int i = 0; i < VSEditor.EditTrack.BRI.Count; i++)
                {
                    VSEditor.EditTrack.BRI[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                }
                BRI.Draw();
                VSEditor.EditTrack.ReAllRender();
            }
            else if (BRE.isEdit)
            {
                // BRE: default and cells shifted, then only the wave render redrawn.
                VSEditor.EditTrack.DefaultBRE = (byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultBRE, 0, 255);
                for (int i = 0; i < VSEditor.EditTrack.BRE.Count; i++)
                {
                    VSEditor.EditTrack.BRE[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                }
                BRE.Draw();
                VSEditor.NoteTrackWaveRender.Draw();
            }
            else if (VOC.isEdit)
            {
                // VOC: default and cells shifted, then only the wave render redrawn.
                VSEditor.EditTrack.DefaultVOC = (byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultVOC, 0, 255);
                for (int i = 0; i < VSEditor.EditTrack.VOC.Count; i++)
                {
                    VSEditor.EditTrack.VOC[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                }
                VOC.Draw();
                VSEditor.NoteTrackWaveRender.Draw();
            }
            else if (GEN.isEdit)
            {
                // GEN: same as STR, ending in ReAllRender.
                VSEditor.EditTrack.DefaultGEN = (byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultGEN, 0, 255);
                for (int i = 0; i < VSEditor.EditTrack.GEN.Count; i++)
                {
                    VSEditor.EditTrack.GEN[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                }
                GEN.Draw();
                VSEditor.EditTrack.ReAllRender();
            }
            else if (GWL.isEdit)
            {
                // GWL: same as STR, ending in ReAllRender.
                VSEditor.EditTrack.DefaultGWL = (byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultGWL, 0, 255);
                for (int i = 0; i < VSEditor.EditTrack.GWL.Count; i++)
                {
                    VSEditor.EditTrack.GWL[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                }
                GWL.Draw();
                VSEditor.EditTrack.ReAllRender();
            }
            else if (XSY.isEdit)
            {
                // XSY: same as STR, ending in ReAllRender.
                VSEditor.EditTrack.DefaultXSY = (byte)VSMath.LimitRange((int)offset + VSEditor.EditTrack.DefaultXSY, 0, 255);
                for (int i = 0; i < VSEditor.EditTrack.XSY.Count; i++)
                {
                    VSEditor.EditTrack.XSY[i] = (byte)VSMath.LimitRange((int)offset + origin[i], 0, 255);
                }
                XSY.Draw();
                VSEditor.EditTrack.ReAllRender();
            }
        }

        /// <summary>
        /// The animator gets the flag before it is toggled, so it receives the old state, while the
        /// label and the FunctionAreaRange height follow the new state.
        /// </summary>
        public void HideOrShowRef()
        {
            ReferenceAnimator.SetBool("HideRef", HideRef);
            HideRef = !HideRef;

            if (HideRef)
            {
                RefText.text = "关　闭　参　考";
                FunctionAreaRange.sizeDelta = new Vector2(0, -296);
            }
            else
            {
                RefText.text = "打　开　参　考";
                FunctionAreaRange.sizeDelta = new Vector2(0, -216);
            }
        }
    }
}
