using OpenTK;

namespace solleRen.TowerRescue
{
    /// <summary>
    /// Stage with no content yet; it only keeps the base update.
    /// </summary>
    class TowerRescueClient : Client
    {
        public TowerRescueClient(GameWindow window) : base(window)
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
