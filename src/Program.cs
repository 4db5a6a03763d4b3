using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;

namespace solleRen
{
    class Program
    {
        public static GameWindow window;
        public static Game game;

        static void Main(string[] args)
        {
            // 32-bit colour, 16-bit depth buffer, no stencil buffer and no multisampling.
            window = new GameWindow(800, 600, new GraphicsMode(new ColorFormat(32), 16, 0, 0), "solleRen");

            game = new Game(window);
            
            window.Run(30.0, 60.0);

            AudioHandler.Dispose();
            // Ends OpenTK's input thread, which the mouse calls start and which would otherwise
            // keep the process alive.
            Toolkit.Init().Dispose();
        }
    }
}
