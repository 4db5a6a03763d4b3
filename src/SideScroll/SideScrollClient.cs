/*
 * Side-scroll mode client; its Update and Draw only call the Client base versions.
 */
namespace solleRen.SideScroll
{
    class SideScrollClient : Client
    {
        public SideScrollClient(OpenTK.GameWindow window)
            : base(window)
        {

        }

        public override void Update()
        {
            base.Update();
        }

        public override void Draw()
        {
            base.Draw();
        }
    }
}
