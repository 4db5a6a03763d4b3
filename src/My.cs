using System;
using System.Collections.Generic;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;

namespace solleRen
{
    /// <summary>
    /// Input from the window's events, one shared Random, and textured quads and lines drawn in
    /// the current transform.
    /// </summary>
    class My
    {
        public static GameWindow window;
        public static Random rand = new Random();

        /// <summary>
        /// Keys and buttons held now or pressed since the last update, so a tap shorter than one
        /// update is still seen; releases take effect in UpdateAfter.
        /// </summary>
        public static HashSet<Key> keys = new HashSet<Key>();
        public static HashSet<MouseButton> buttons = new HashSet<MouseButton>();
        static HashSet<Key> lastKeys = new HashSet<Key>();
        static HashSet<MouseButton> lastButtons = new HashSet<MouseButton>();
        static HashSet<Key> releasedKeys = new HashSet<Key>();
        static HashSet<MouseButton> releasedButtons = new HashSet<MouseButton>();

        /// <summary>
        /// The mouse in window pixels, as the window last saw it move or press.
        /// </summary>
        public static Point mousePosition;

        public static void Initialize(GameWindow window)
        {
            My.window = window;
            window.KeyDown += (sender, e) => { keys.Add(e.Key); releasedKeys.Remove(e.Key); };
            window.KeyUp += (sender, e) => releasedKeys.Add(e.Key);
            window.MouseDown += (sender, e) => { buttons.Add(e.Button); releasedButtons.Remove(e.Button); mousePosition = e.Position; };
            window.MouseUp += (sender, e) => releasedButtons.Add(e.Button);
            window.MouseMove += (sender, e) => mousePosition = e.Position;
        }

        public static bool KeyDown(Key key)
        {
            return keys.Contains(key);
        }

        /// <summary>
        /// True in the update that the key went down.
        /// </summary>
        public static bool KeyPress(Key key)
        {
            return keys.Contains(key) && !lastKeys.Contains(key);
        }

        /// <summary>
        /// True in the update that the left (or, given false, right) button went down.
        /// </summary>
        public static bool MousePress(bool left)
        {
            MouseButton button = left ? MouseButton.Left : MouseButton.Right;
            return buttons.Contains(button) && !lastButtons.Contains(button);
        }

        /// <summary>
        /// Last in every update: this update's input becomes the last update's.
        /// </summary>
        public static void UpdateAfter()
        {
            keys.ExceptWith(releasedKeys);
            buttons.ExceptWith(releasedButtons);
            releasedKeys.Clear();
            releasedButtons.Clear();
            lastKeys = new HashSet<Key>(keys);
            lastButtons = new HashSet<MouseButton>(buttons);
        }

        public static void Draw(Texture2D texture, Vector2 position, Vector2 size)
        {
            Draw(texture, position, size, Color.White);
        }

        public static void Draw(Texture2D texture, Vector2 position, Vector2 size, Color color)
        {
            GL.BindTexture(TextureTarget.Texture2D, texture.Id);
            GL.Begin(PrimitiveType.Quads);
            GL.Color4(color);
            GL.TexCoord2(0, 0);
            GL.Vertex2(position);
            GL.TexCoord2(1, 0);
            GL.Vertex2(position.X + size.X, position.Y);
            GL.TexCoord2(1, 1);
            GL.Vertex2(position + size);
            GL.TexCoord2(0, 1);
            GL.Vertex2(position.X, position.Y + size.Y);
            GL.End();
        }

        public static void DrawLine(Vector2 start, Vector2 end, Color color)
        {
            GL.Disable(EnableCap.Texture2D);
            GL.Begin(PrimitiveType.Lines);
            GL.Color4(color);
            GL.Vertex2(start);
            GL.Vertex2(end);
            GL.End();
            GL.Enable(EnableCap.Texture2D);
        }
    }
}
