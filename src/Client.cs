/*
 * Connects a GameWindow's update and render events to the overridable Update and Draw methods.
 * Each update first closes the window on Alt+F4 and advances the music, then calls Update. The
 * base Update calls My.UpdateAfter, so overrides must call base.Update to reach it. Exiting
 * unhooks both handlers.
 */
using OpenTK;
using OpenTK.Input;

namespace solleRen
{
    partial class Client
    {
        protected GameWindow window;

        public Client(GameWindow window)
        {
            this.window = window;

            this.window.UpdateFrame += this.window_UpdateFrame;
            this.window.RenderFrame += this.window_RenderFrame;
        }

        private void window_UpdateFrame(object sender, FrameEventArgs e)
        {
            if (My.KeyDown(Key.AltLeft) && My.KeyPress(Key.F4))
            {
                this.window.Close();
            }

            MusicHandler.Update();

            Update();
        }
        private void window_RenderFrame(object sender, FrameEventArgs e)
        {
            Draw();
        }

        public virtual void Exiting(ClientType toClient)
        {
            window.UpdateFrame -= window_UpdateFrame;
            window.RenderFrame -= window_RenderFrame;
        }

        public virtual void Update()
        {
            My.UpdateAfter();
        }

        public virtual void Draw()
        {
        }
    }
}
