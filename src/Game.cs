/*
 * Manages the active game mode. The constructor sets up My and AudioHandler for the window and
 * starts in TopDown. ChangeClient replaces the Client held in currentClient, and End restarts the
 * current mode by building a fresh client of the same type.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;

namespace solleRen
{
    class Game
    {
        public ClientType currentClientType;
        public Client currentClient; 
        private GameWindow window;

        public Game(GameWindow window)
        {
            My.Initialize(window);

            AudioHandler.Initialize();

            this.window = window;
            ChangeClient(ClientType.TopDown);
        }

        public void ChangeClient(ClientType type)
        {
            // The old client is told the new type before it is dropped; on the first call, from
            // the constructor, there is no old client.
            if (currentClient != null)
                currentClient.Exiting(type);

            currentClientType = type;
            currentClient = null;

            // A type with no case here leaves currentClient null.
            switch (type)
            {
                case ClientType.TopDown:
                    currentClient = new TopDown.TopDownClient(window);
                    break;

                case ClientType.SideScroll:
                    currentClient = new SideScroll.SideScrollClient(window);
                    break;

                case ClientType.Doom:
                    currentClient = new Doom.DoomClient(window);
                    break;

                case ClientType.Shooter:
                    currentClient = new Shooter.ShooterClient(window);
                    break;

                case ClientType.TowerRescue:
                    currentClient = new TowerRescue.TowerRescueClient(window);
                    break;
            }
        }

        public void End()
        {
            ChangeClient(currentClientType);
        }
    }
}
