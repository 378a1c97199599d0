// Stand-in for Unity's engine API (input, clock, textures, canvases): only what src/ and the
// example scene call. Input and the clock are state that the host sets.
using System;
using System.Collections.Generic;
using StbImageSharp;
using UnityEngine.Experimental.Rendering;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum KeyCode { C, Y, Z, LeftAlt, RightAlt, LeftControl, RightControl, LeftShift, RightShift }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        private static readonly bool[] buttons = new bool[3];
        public static Vector3 mousePosition { get; set; }
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => buttons[button];

        /// <summary>
        /// The host's side: a key pressed or released.
        /// </summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed) held.Remove(key);
        }

        /// <summary>
        /// The host's side: a mouse button (0 left, 1 right, 2 middle) pressed or released.
        /// </summary>
        public static void SetMouseButton(int button, bool pressed) => buttons[button] = pressed;

        internal static void EndFrame() => down.Clear();
    }

    public static class Time
    {
        public static float realtimeSinceStartup { get; set; }
        public static float unscaledDeltaTime { get; set; }
        public static float timeScale { get; set; } = 1;
    }

    public static class Application
    {
        public static bool isPlaying { get; set; } = true;
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        /// <summary>
        /// The cursor texture last set; null is the system arrow.
        /// </summary>
        public static Texture2D current { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => current = texture;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        public Color32[] pixels;

        public Texture2D(int width, int height, GraphicsFormat format, TextureCreationFlags flags)
        {
            Reinitialize(width, height);
        }

        internal void Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public void SetPixels32(Color32[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));

        /// <summary>
        /// The engine uploads the pixels to the graphics card here; this stand-in has none.
        /// </summary>
        public void Apply() { }
    }

    public static class ImageConversion
    {
        /// <summary>
        /// Decodes PNG or JPEG data into the texture; false, and the texture unchanged, when the
        /// data can't be decoded.
        /// </summary>
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch
            {
                return false;
            }
            tex.Reinitialize(image.Width, image.Height);
            for (int i = 0; i < tex.pixels.Length; i++)
                tex.pixels[i] = new Color32(image.Data[i * 4], image.Data[i * 4 + 1], image.Data[i * 4 + 2], image.Data[i * 4 + 3]);
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
    }

    /// <summary>
    /// Lays out what is waiting: the registered canvas elements' Prelayout, the marked layout
    /// roots, then PostLayout, as the engine does before it draws.
    /// </summary>
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
            CanvasUpdateRegistry.PerformUpdate();
        }
    }

    public static class UISystemProfilerApi
    {
        public static void AddMarker(string name, Object obj) { }
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { R8G8B8A8_UNorm }
    public enum TextureCreationFlags { None }
}
