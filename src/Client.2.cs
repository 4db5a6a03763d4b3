using System;
using System.Drawing.Imaging;
using OpenTK;
using OpenTK.Input;
using OpenTK.Graphics.OpenGL;
using OpenTK.Graphics;
using QuickFont;

namespace solleRen
{
    public enum ClientType { TopDown, SideScroll, Doom, Shooter, TowerRescue };

    /// <summary>
    /// One game stage; the base Update must be called so music keeps advancing.
    /// </summary>
    abstract class Client
    {
        public GameWindow window;

        public Client(GameWindow window)
        {
            this.window = window;
        }

        public virtual void Update()
        {
            MusicHandler.Update();
        }
        public virtual void Draw() { }

        public virtual void ResizeWindow(EventArgs e) { }
    }
}
