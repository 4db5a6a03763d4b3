/*
 * A small projectile that moves in a straight line, dies on touching a wall, and is drawn as a
 * textured quad turned to face the player. Its hit sounds are held in a static array shared by
 * every bullet; DoomClient updates and draws bullets and removes dead ones.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;

namespace solleRen.Doom
{
    class Bullet
    {
        public static SoundEffect[] sHits;

        public Vector2 position;
        public Vector2 velocity;
        public Texture2D texture;
        public bool alive;

        public Circle ColCircle
        {
            get
            {
                return new Circle(position, 2);
            }
        }

        public Bullet(Vector2 position, float direction, float speed)
        {
            // The first bullet created loads the shared hit sounds, and every later bullet reuses
            // them.
            if (sHits == null)
            {
                sHits = new SoundEffect[] { 
                    ContentPipe.LoadSoundEffect("SoundEffects/chip1.wav"), 
                    ContentPipe.LoadSoundEffect("SoundEffects/chip2.wav"), 
                    ContentPipe.LoadSoundEffect("SoundEffects/chip3.wav") 
                };
            }

            alive = true;
            this.position = position;
            // The direction is an angle in radians, and speed is the distance moved per update;
            // for example, direction 0 and speed 3 give velocity (3, 0).
            velocity = new Vector2((float)Math.Cos(direction) * speed, (float)Math.Sin(direction) * speed);
            texture = TextureHandler.GetTexture("Sprites/chip" + My.rand.Next(1, 3).ToString() + ".png");
        }

        public void Update(Level level)
        {
            position += velocity;

            for (int i = 0; i < level.walls.Count; i++)
            {
                // The sweep uses radius 3, one unit larger than ColCircle, and tests along this
                // step's velocity, so a wall crossed during the step counts as a hit.
                if (Calc.CircleVLineContinuous(new Circle(this.position, 3), level.walls[i].Line, this.velocity, out _, out _, out _))
                {
                    alive = false;
                    AudioHandler.PlaySoundEffect(sHits[My.rand.Next(1, sHits.Length)], 0.5f);
                    break;
                }
            }
        }

        public void Draw(Vector2 playerPos)
        {
            GL.BindTexture(TextureTarget.Texture2D, texture.Id);
            GL.Begin(PrimitiveType.Quads);

            // Turns the vector toward the player by 90 degrees so the quad lies across the line of
            // sight.
            Vector2 difference = playerPos - this.position;
            difference.Normalize();
            difference = new Vector2(-difference.Y, difference.X);

            // The texture width cancels out, so the half-width is always 2.5 and the quad is 5
            // units wide; it is drawn between heights 2 and 7.
            difference *= (5.0f / texture.Width) * texture.Width / 2.0f;

            Vector2 m = this.position + difference;
            GL.TexCoord2(0, 0);
            GL.Vertex3(m.X, 7, m.Y);
            m = this.position - difference;
            GL.TexCoord2(1, 0);
            GL.Vertex3(m.X, 7, m.Y);
            m = this.position - difference;
            GL.TexCoord2(1, 1);
            GL.Vertex3(m.X, 2, m.Y);
            m = this.position + difference;
            GL.TexCoord2(0, 1);
            GL.Vertex3(m.X, 2, m.Y);

            GL.End();
        }
    }
}
