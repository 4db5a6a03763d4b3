/*
 * Drives the first-person player on a 2D floor plan. Each frame, Update reads keys and mouse to
 * set rotation and velocity, fires bullets into the client's list, plays sounds, and moves the
 * player's circle through the level's walls. MoveWithVelocity calls FindCollisionDistance in a
 * loop, sliding along walls until the remaining motion is small. PlayerPos and PlayerLookAt turn
 * the 2D state into 3D camera points.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Input;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace solleRen.Doom
{
    class Player
    {
        /// <summary>
        /// Gap added along the wall normal after a hit, so the circle ends just clear of the wall.
        /// </summary>
        public static float SMALL_DISTANCE = 1f;

        private DoomClient client;
        public Vector2 position;
        public Vector2 velocity;
        public float radius;
        public float rotation;


        SoundEffect sRun;
        SoundEffect sThrow;
        SoundEffect[] randSounds;
        /// <summary>
        /// Counts Update calls left before the next random sound; it starts at 200, so the first
        /// one waits 200 frames.
        /// </summary>
        int soundDelay = 200;
        int maxSoundDelay = 4000;
        int minSoundDelay = 100;

        public float health;

        public Circle ColCircle
        {
            get
            {
                return new Circle(position, radius);
            }
        }

        /// <summary>
        /// The plan's Y becomes world Z, with eye height fixed at 5.
        /// </summary>
        public Vector3 PlayerPos
        {
            get
            {
                return new Vector3(position.X, 5, position.Y);
            }
        }
        public Vector3 PlayerLookAt
        {
            get
            {
                // Two units ahead along the facing angle, on the same height as the eye.
                return PlayerPos + new Vector3((float)Math.Cos(rotation), 0, (float)Math.Sin(rotation)) * 2f;
            }
        }

        public Player(DoomClient client, Vector2 startPos)
        {
            this.client = client;
            position = startPos;
            rotation = 0f;
            radius = 2f;

            health = 20f;

            sRun = ContentPipe.LoadSoundEffect("SoundEffects/run.wav");
            sThrow = ContentPipe.LoadSoundEffect("SoundEffects/throw.wav");
            randSounds = new SoundEffect[]
            {
                ContentPipe.LoadSoundEffect("SoundEffects/burp.wav"),
                ContentPipe.LoadSoundEffect("SoundEffects/doritos2.wav"),
                ContentPipe.LoadSoundEffect("SoundEffects/hhhhh.wav"),
                ContentPipe.LoadSoundEffect("SoundEffects/smack.wav"),
                ContentPipe.LoadSoundEffect("SoundEffects/hhhh.wav"),
                ContentPipe.LoadSoundEffect("SoundEffects/sniff.wav"),
                ContentPipe.LoadSoundEffect("SoundEffects/laugh.wav"),
                ContentPipe.LoadSoundEffect("SoundEffects/mountainDew.wav"),
            };
        }
        public void Update()
        {
            if (My.KeyDown(Key.Right))
            {
                rotation += .1f;
                // Keyboard turning is 0.1 rad per frame and wraps into [0, 2π).
                if (rotation >= (float)Math.PI * 2f) rotation -= (float)Math.PI * 2f;
            }
            if (My.KeyDown(Key.Left))
            {
                rotation -= .1f;
                if (rotation < 0) rotation += (float)Math.PI * 2f;
            }
            // Each pressed movement key adds a vector of length 2, so W plus D gives about 2.83.
            velocity = Vector2.Zero;
            if (My.KeyDown(Key.W))
            {
                velocity += new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * 2f;
            }
            if (My.KeyDown(Key.S))
            {
                velocity -= new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * 2f;
            }
            if (My.KeyDown(Key.A))
            {
                // rotation + π/2 is the sideways axis; A subtracts it and D adds it.
                velocity -= new Vector2((float)Math.Cos(rotation + Math.PI / 2f), (float)Math.Sin(rotation + Math.PI / 2f)) * 2f;
            }
            if (My.KeyDown(Key.D))
            {
                velocity += new Vector2((float)Math.Cos(rotation + Math.PI / 2f), (float)Math.Sin(rotation + Math.PI / 2f)) * 2f;
            }
            if (My.MousePress(true))
            {
                client.bullets.Add(new Bullet(position, rotation, 5f));
                AudioHandler.PlaySoundEffect(sThrow);
            }
            if (velocity != Vector2.Zero)
            {
                // Starts the run sound only when it is not already playing, so it is not restarted
                // every frame.
                if (sRun.State != OpenTK.Audio.OpenAL.ALSourceState.Playing)
                {
                    AudioHandler.PlaySoundEffect(sRun);
                }
            }

            MouseState ms = Mouse.GetCursorState();
            // The window point (400, 300) is converted to screen coordinates, so dx is the mouse's
            // offset from that point.
            Point center = Program.window.PointToScreen(new Point(400, 300));
            int dx = ms.X - center.X;

            // A 50-pixel offset turns the player 0.5 rad.
            rotation += dx / 100f;

            // Returning the cursor to the center makes the next frame's dx measure only new
            // movement.
            Mouse.SetPosition(center.X, center.Y);

            if (My.KeyDown(Key.Tab))
            {
                // With Tab held, the player moves without any wall checks.
                position += velocity;
            }
            else
            {
                MoveWithVelocity(client.level.walls);
            }
            PlayRandomSounds();
        }
        /// <summary>
        /// Health starts at 20; once it reaches zero or below, the game ends.
        /// </summary>
        public void Hurt(float amount)
        {
            health -= amount;

            if (health <= 0)
            {
                Program.game.End();
            }
        }
        private void PlayRandomSounds()
        {
            if (soundDelay <= 0)
            {
                Console.WriteLine("Playing sound");
                // Picks the next wait between the minimum and maximum delay, then plays one sound
                // chosen at random.
                soundDelay = My.rand.Next(minSoundDelay, maxSoundDelay);
                int rand = My.rand.Next(0, randSounds.Length);
                AudioHandler.PlaySoundEffect(randSounds[rand]);
            }
            else
            {
                soundDelay--;
            }
        }
        /// <summary>
        /// Pushes the circle out of each wall it overlaps, one wall at a time in list order.
        /// </summary>
        public void MoveOutOfEverything(List<Wall> walls)
        {
            for (int i = 0; i < walls.Count; i++)
            {
                Line l = new Line(walls[i].p1, walls[i].p2);
                if (Calc.CircleVLine(ColCircle, l, out _, out _))
                {
                    SolveCollisionWithLine(l);
                }
            }
        }
        private void SolveCollisionWithLine(Line line)
        {
            // Uses the foot of the perpendicular from the center; if that lies off the segment, an
            // endpoint is used instead.
            Vector2 perp = line.PerpPoint(position);
            if (!line.IsOnLine(perp))
            {
                if (Vector2.Dot(perp - line.p1, line.p2 - line.p1) >= .5f)
                    perp = line.p2;
                else
                    perp = line.p1;
            }
            Vector2 norm = Vector2.Normalize(position - perp);
            // Puts the center exactly one radius from that nearest point, in the direction it
            // already lay.
            position = perp + norm * (radius );
        }

        public void MoveWithVelocity(List<Wall> walls)
        {
            Vector2 originalVelocity = velocity;
            // FindCollisionDistance returns true when nothing was hit, which ends the loop; after
            // a hit it returns the slide left along the wall, and the loop runs again while that
            // exceeds 0.1.
            while (velocity.Length > .1f)
            {
                Vector2 newPos;
                Vector2 newVelocity;
                Vector2 colNormal;
                if (FindCollisionDistance(walls, out newPos, out newVelocity,out colNormal))
                {
                    position = newPos;
                    velocity = newVelocity;
                    break;
                }
                else
                {
                    position = newPos;
                    velocity = newVelocity;
                }
            }

            Vector2 direction = Vector2.Normalize(velocity);
            if (float.IsNaN(direction.X))
                direction = Vector2.Zero;
            // Stored velocity becomes the original velocity projected on the final direction; a
            // zero direction (Normalize gives NaN) yields zero.
            velocity = Vector2.Dot(originalVelocity, direction) * direction;
            if (velocity.Length < .1f)
            {
                velocity = Vector2.Zero;
            }
        }

        public void Draw()
        {
        }
        private bool FindCollisionDistance(List<Wall> walls, out Vector2 newPos, out Vector2 newVelocity, out Vector2 colNormal)
        {
            bool didCollide = false;
            // travelAmount is a fraction of this frame's velocity, so 1 means the full step; only
            // hits before it count, and the smallest wins.
            float distance = 1;
            Vector2 closestLoc = Vector2.Zero;

            for (int i = 0; i < walls.Count; i++)
            {
                Line l = walls[i].Line;
                float travelAmount;
                Vector2 loc;
                if (Calc.CircleVLineContinuous(ColCircle, l, velocity, out travelAmount, out _, out loc))
                {
                    if(travelAmount<distance)
                    {
                        distance = travelAmount;
                        closestLoc = loc;
                        didCollide = true;
                    }
                }
            }

            if(!didCollide)
            {
                newPos = position + velocity;
                newVelocity = velocity;
                colNormal = Vector2.Zero;
                return true;
            }
            else
            {
                newPos = position + velocity * distance;
                // The normal points from the contact point to the circle's center.
                colNormal = Vector2.Normalize(newPos - closestLoc);
                newPos = newPos + colNormal * SMALL_DISTANCE;
                // The unused part of the move is projected on the wall's tangent. Example:
                // velocity (2,2) hitting at 0.5 with normal (-1,0) leaves (1,1), and its tangent
                // (0,1) gives a slide of (0,1); a head-on hit gives zero.
                newVelocity = Vector2.Dot(velocity * (1-distance), colNormal.PerpendicularRight) * colNormal.PerpendicularRight;
                return false;
            }
        }
    }
}
