/*
 * Top-down projectile that starts at a position with a velocity built from an angle in radians and
 * a speed, moves each Update, and dies on the first wall its path crosses.
 */
using System;

using OpenTK;

namespace solleRen.TopDown
{
    class Bullet
    {
        public Vector2 position;
        public Vector2 velocity;
        public Texture2D texture;
        public bool alive;

        public Circle ColCircle { get { return new Circle(position, 2); } }

        public Bullet(Vector2 position, float direction, float speed)
        {
            alive = true;
            this.position = position;
            // For example, direction 0 with speed 2 gives a velocity of (2, 0) per update.
            velocity = new Vector2((float)Math.Cos(direction), (float)Math.Sin(direction)) * speed;
            // Next(1, 3) returns 1 or 2, so one of two chip sprites is chosen.
            texture = TextureHandler.GetTexture("Sprites/chip" + My.rand.Next(1, 3).ToString() + ".png");
        }

        public virtual void Update(Level level)
        {
            position += velocity;
            for (int i = 0; i < level.walls.Count; ++i)
            {
                // The continuous test sweeps a radius-3 circle along velocity against each wall
                // line.
                if (Calc.CircleVLineContinuous(new Circle(position, 3), level.walls[i].Line, velocity, out _, out _, out _))
                {
                    // The first wall hit ends the bullet, so Destroy runs once.
                    Destroy();
                    break;
                }
            }
        }

        public virtual void Destroy()
        {
            alive = false;
        }

        public virtual void Draw(Vector2 playerPos)
        {
            My.Draw(texture, position - texture.Size / 2, texture.Size);
        }
    }
}
