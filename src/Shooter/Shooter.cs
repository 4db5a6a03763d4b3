/*
 * Shooter mode client, which only defers Update and Draw to the Client base, and an empty Player
 * class.
 */
namespace solleRen.Shooter
{
    class Player
    {

    }

    class ShooterClient : Client
    {
        public ShooterClient(OpenTK.GameWindow window)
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
