using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using OpenTK;
using OpenTK.Graphics;
using Xunit;

// Every test drives the one window and GL context: no parallel collections.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace solleRen.Tests
{
    /// <summary>
    /// A GameWindow whose updates and frames the tests raise one at a time, as Run would.
    /// </summary>
    class TestWindow : GameWindow
    {
        public TestWindow()
            : base(800, 600, new GraphicsMode(new ColorFormat(32), 16, 0, 0), "solleRen")
        {
            Visible = true;
        }

        public void Tick(int updates = 1)
        {
            for (int i = 0; i < updates; i++)
            {
                OnUpdateFrame(new FrameEventArgs());
            }
        }

        public void Frame()
        {
            OnRenderFrame(new FrameEventArgs());
        }
    }

    /// <summary>
    /// The window and game that Program.Main would make, shared by every test.
    /// </summary>
    static class Stage
    {
        public static TestWindow window;
        public static Client first;

        /// <summary>
        /// Switches to a freshly built stage, with no key or button held.
        /// </summary>
        public static T Start<T>(ClientType type) where T : Client
        {
            if (window == null)
            {
                window = new TestWindow();
                Program.window = window;
                Program.game = new Game(window);
                first = Program.game.currentClient;
            }

            My.keys.Clear();
            My.buttons.Clear();
            My.UpdateAfter();
            Program.game.ChangeClient(type);
            return (T)Program.game.currentClient;
        }

        /// <summary>
        /// Puts the mouse over a point of the top-down world.
        /// </summary>
        public static void PointAt(View2D view, Vector2 world)
        {
            RectangleF port = view.ViewPort;
            My.mousePosition = new Point((int)Math.Round(world.X - port.X), (int)Math.Round(world.Y - port.Y));
        }

        /// <summary>
        /// Runs the action under a culture whose decimal separator is a comma.
        /// </summary>
        public static void WithCommaDecimals(Action action)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        public static void AssertNear(Vector2 expected, Vector2 actual)
        {
            Assert.True((expected - actual).Length < 0.001f, "Expected " + expected + ", got " + actual);
        }

        /// <summary>
        /// A field that the game keeps private; owner is a Type for a static field.
        /// </summary>
        public static T Get<T>(object owner, string name)
        {
            Type type = owner as Type ?? owner.GetType();
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            return (T)field.GetValue(owner is Type ? null : owner);
        }

        public static void Set(object owner, string name, object value)
        {
            owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);
        }
    }
}
