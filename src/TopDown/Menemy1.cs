/*
 * Wandering enemy that, once activated, drifts in a slowly turning direction and fires four Money
 * bullets at a time, alternating between axis-aligned and diagonal volleys.
 */
using System;

using OpenTK;

namespace solleRen.TopDown
{
    class Menemy1 : Menemy
    {
        private float direction;
        private float directionChange;
        private int delay;
        private bool alternate;
        public Menemy1(TopDownClient client, Vector2 startPos) : base(client, startPos, 10, TextureHandler.GetTexture("Sprites/Enemy/exec.png"))
        {
            // The starting heading is random in [0, 2π) radians; it does not move until activated
            // because the base starts velocity at zero.
            direction = (float)(My.rand.NextDouble() * Math.PI * 2);
            directionChange = 0.1f;
        }

        public override void Update(Vector2 playerPos, Level level)
        {
            base.Update(playerPos, level);
            if (activated)
            {
                // About one update in ten reverses the turn, so the heading wanders by 0.1 radians
                // per update.
                if (My.rand.NextDouble() > 0.9)
                    directionChange = -directionChange;

                direction += directionChange;
                // base.Update has already moved the enemy, so this velocity takes effect on the
                // next update.
                velocity = new Vector2((float)Math.Cos(direction), (float)Math.Sin(direction)) * 1f;

                // delay starts at 0, so the first activated update fires. Then 30 countdown
                // updates pass, giving a volley every 31 updates, and the first volley is diagonal
                // because alternate starts false.
                if (delay <= 0)
                {
                    delay = 30;
                    if (alternate) //Quad shots
                    {
                        client.bullets.Add(new Money(position, 0, 2));
                        client.bullets.Add(new Money(position, (float)Math.PI, 2));
                        client.bullets.Add(new Money(position, (float)Math.PI / 2, 2));
                        client.bullets.Add(new Money(position, (float)Math.PI * 3 / 2, 2));
                    }
                    else //Offset quad shots
                    {
                        client.bullets.Add(new Money(position, (float)-Math.PI / 4, 2));
                        client.bullets.Add(new Money(position, (float)Math.PI * 3 / 4, 2));
                        client.bullets.Add(new Money(position, (float)Math.PI / 4, 2));
                        client.bullets.Add(new Money(position, (float)Math.PI * 5 / 4, 2));
                    }
                    alternate = !alternate;
                }
                else
                {
                    delay--;
                }
            }
        }
    }
}
