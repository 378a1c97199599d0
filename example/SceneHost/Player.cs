using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SceneHost
{
    /// <summary>
    /// Plays the scene: starts it, runs a frame after each input event with the clock a fixed
    /// step on, and delivers pointer events as the engine's event system does: to the topmost
    /// active object with an Image under the pointer, passed up its parents to the first that
    /// handles the event; drags and the release go to the object that took the press.
    /// </summary>
    public class Player
    {
        public const float FrameTime = 1 / 60f;
        private class Press
        {
            public PointerEventData data;
            public GameObject down, drag, click;
            public Vector2 position;
            public bool dragging;
        }
        private readonly Dictionary<PointerEventData.InputButton, Press> presses = new Dictionary<PointerEventData.InputButton, Press>();
        private readonly List<GameObject> hovered = new List<GameObject>();
        public readonly Scene Scene;

        public Player(Scene scene)
        {
            Scene = scene;
            Time.realtimeSinceStartup = 0;
            Input.mousePosition = new Vector3(-1, -1);
            scene.Root.SetActive(true);
            Frame();
        }

        public void Frame(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                Time.unscaledDeltaTime = FrameTime;
                Time.realtimeSinceStartup += FrameTime;
                MonoBehaviour.RunFrame();
            }
        }

        public void Move(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y);
            PointerEventData data = new PointerEventData { position = new Vector2(x, y) };
            List<GameObject> now = new List<GameObject>();
            for (Transform t = Raycast()?.transform; t != null; t = t.parent) now.Add(t.gameObject);
            foreach (GameObject go in hovered)
                if (!now.Contains(go)) Send<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            foreach (GameObject go in now)
                if (!hovered.Contains(go)) Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
            hovered.Clear();
            hovered.AddRange(now);
            foreach (Press press in presses.Values)
            {
                press.data.position = new Vector2(x, y);
                if (press.drag == null) continue;
                if (!press.dragging)
                {
                    // The drag begins where the press was: this event system has no threshold.
                    press.dragging = true;
                    PointerEventData begin = new PointerEventData { button = press.data.button, position = press.position };
                    Send<IBeginDragHandler>(press.drag, h => h.OnBeginDrag(begin));
                }
                Send<IDragHandler>(press.drag, h => h.OnDrag(press.data));
            }
            Frame();
        }

        /// <summary>
        /// A press where the pointer is not yet first moves it there, for a frame.
        /// </summary>
        public void PressButton(PointerEventData.InputButton button, float x, float y)
        {
            MoveTo(x, y);
            Input.SetMouseButton((int)button, true);
            Press press = new Press { data = new PointerEventData { button = button, position = new Vector2(x, y) }, position = new Vector2(x, y) };
            GameObject hit = Raycast();
            press.down = Execute<IPointerDownHandler>(hit, h => h.OnPointerDown(press.data));
            press.click = Handler<IPointerClickHandler>(hit);
            press.drag = Handler<IDragHandler>(hit);
            if (press.drag != null) Send<IInitializePotentialDragHandler>(press.drag, h => h.OnInitializePotentialDrag(press.data));
            presses[button] = press;
            Frame();
        }

        public void ReleaseButton(PointerEventData.InputButton button, float x, float y)
        {
            MoveTo(x, y);
            Input.SetMouseButton((int)button, false);
            if (!presses.Remove(button, out Press press)) return;
            if (press.down != null) Send<IPointerUpHandler>(press.down, h => h.OnPointerUp(press.data));
            if (press.dragging) Send<IEndDragHandler>(press.drag, h => h.OnEndDrag(press.data));
            else if (press.click != null && Handler<IPointerClickHandler>(Raycast()) == press.click)
                Send<IPointerClickHandler>(press.click, h => h.OnPointerClick(press.data));
            Frame();
        }

        public void Click(PointerEventData.InputButton button, float x, float y)
        {
            PressButton(button, x, y);
            ReleaseButton(button, x, y);
        }

        /// <summary>
        /// Clicks the middle of the named object.
        /// </summary>
        public void Click(string name)
        {
            Vector3[] corners = new Vector3[4];
            ((RectTransform)Scene.Find(name).transform).GetWorldCorners(corners);
            Click(PointerEventData.InputButton.Left, (corners[0].x + corners[2].x) / 2, (corners[0].y + corners[2].y) / 2);
        }

        public void Wheel(float dy, float dx = 0)
        {
            PointerEventData data = new PointerEventData { position = Input.mousePosition, scrollDelta = new Vector2(dx, dy) };
            Execute<IScrollHandler>(Raycast(), h => h.OnScroll(data));
            Frame();
        }

        public void Key(KeyCode key, bool down)
        {
            Input.SetKey(key, down);
            Frame();
        }

        public void SetToggle(string name, bool on)
        {
            Logged(() => Scene.Find(name).GetComponent<Toggle>().isOn = on);
            Frame();
        }

        public void SetDropdown(string name, int value)
        {
            Logged(() => Scene.Find(name).GetComponent<Dropdown>().value = value);
            Frame();
        }

        public void EndEdit(string name, string text)
        {
            InputField field = Scene.Find(name).GetComponent<InputField>();
            field.text = text;
            Logged(() => field.onEndEdit.Invoke(text));
            Frame();
        }

        private void MoveTo(float x, float y)
        {
            if (Input.mousePosition.x != x || Input.mousePosition.y != y) Move(x, y);
        }

        /// <summary>
        /// The last drawn active object with an Image whose rect holds the pointer: later
        /// siblings and children are drawn over earlier ones.
        /// </summary>
        private GameObject Raycast()
        {
            GameObject hit = null;
            Vector3 point = Input.mousePosition;
            Vector3[] corners = new Vector3[4];
            void Visit(Transform t)
            {
                if (!t.gameObject.activeSelf) return;
                if (t.gameObject.GetComponent<Image>() != null)
                {
                    ((RectTransform)t).GetWorldCorners(corners);
                    if (point.x >= corners[0].x && point.x < corners[2].x && point.y >= corners[0].y && point.y < corners[2].y) hit = t.gameObject;
                }
                for (int i = 0; i < t.childCount; i++) Visit(t.GetChild(i));
            }
            Visit(Scene.Root.transform);
            return hit;
        }

        private static GameObject Handler<T>(GameObject hit)
        {
            for (Transform t = hit?.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() != null) return t.gameObject;
            return null;
        }

        private static GameObject Execute<T>(GameObject hit, Action<T> call)
        {
            GameObject handler = Handler<T>(hit);
            if (handler != null) Send(handler, call);
            return handler;
        }

        /// <summary>
        /// Calls every component of the object that handles the event.
        /// </summary>
        private static void Send<T>(GameObject go, Action<T> call)
        {
            foreach (Component component in new List<Component>(go.Components))
                if (component is T handler) Logged(() => call(handler));
        }

        /// <summary>
        /// As in the engine, an exception in a handler or a listener is logged and the rest goes on.
        /// </summary>
        private static void Logged(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
    }
}
