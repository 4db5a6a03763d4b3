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
    /// One game stage, of a kind in ClientType; Game.ChangeClient builds it.
    /// </summary>
    abstract partial class Client
    {
        public virtual void ResizeWindow(EventArgs e) { }
    }
}
