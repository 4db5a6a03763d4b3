/*
 * The top-down stage's player reads WASD each Update to build a fresh velocity and fires a Chip
 * into the client's bullet list toward the mouse. It plays the run sound while moving and switches
 * to the Doom stage on touching a doorway line. It then moves through the level's walls with swept
 * collision: MoveWithVelocity repeatedly calls FindCollisionDistance, sliding along each wall it
 * hits. Hurt ends the whole game once health reaches zero, and Draw picks a sprite from the last
 * facing direction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using OpenTK;
using OpenTK.Input;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace solleRen.TopDown
{
    class Player
    {
        TopDownClient client;

        public Vector2 position;
        public Vector2 velocity;
        public float radius;
        public Direction faceDir;

        SoundEffect sRun;

        /// <summary>
        /// Gap added between the player and a wall after each sweep hit, so the next sweep does not
        /// start already touching it; it is static, so every player shares it.
        /// </summary>
        public static float SMALL_DISTANCE = 1;

        public float health;

        /// <summary>
        /// Built anew on each read from the current position, so it reflects moves made earlier in
        /// the same method.
        /// </summary>
        public Circle ColCircle { get { return new Circle(position, radius); } }

        public Player(TopDownClient client, Vector2 startPos)
        {
            this.client = client;
            position = startPos;
            radius = 10;
            health = 20;

            sRun = ContentPipe.LoadSoundEffect("SoundEffects/run.wav");
        }

        public void Update(Level level)
        {
            // Velocity is reset every frame, so there is no momentum. Keys add independently: W+D
            // gives (2,-2), length about 2.83, and W+S cancel to zero. faceDir takes the last
            // pressed key in check order, and keeps its old value when no key is held.
            velocity = Vector2.Zero;
            float speed = 2.0f;
            
            if(My.KeyDown(Key.W))
            {
                velocity.Y -= speed;
                faceDir = Direction.Up;
            }

            if(My.KeyDown(Key.A))
            {
                velocity.X -= speed;
                faceDir = Direction.Left;
            }

            if (My.KeyDown(Key.S))
            {
                velocity.Y += speed;
                faceDir = Direction.Down;
            }

            if (My.KeyDown(Key.D))
            {
                velocity.X += speed;
                faceDir = Direction.Right;
            }

            // Shoooooooot chips
            if (My.MousePress(true))
            {
                // The mouse position from the view is used in the player's world space, so Atan2
                // gives the shot angle directly; a mouse straight to the right gives 0.
                Vector2 mousePos = client.view.MousePos;

                client.bullets.Add(new Chip(position, (float)Math.Atan2(
                    mousePos.Y - position.Y,
                    mousePos.X - position.X),
                    6f));
            }

            if (velocity != Vector2.Zero)
            {
                // The sound is only started when it is not already playing, so holding a key does
                // not restart it every frame.
                if (sRun.State != OpenTK.Audio.OpenAL.ALSourceState.Playing)
                {
                    AudioHandler.PlaySoundEffect(sRun);
                }
            }

            // Transport
            // Touching the fixed doorway segment from (43,1057) to (123,1057) switches to the Doom
            // stage before movement runs.
            if (Calc.CircleVLine(ColCircle,
                new Line(new Vector2(43, 1057), new Vector2(123, 1057)), out _, out _))
            {
                // The stage switch is requested before movement, and this frame's movement still
                // runs afterwards.
                Program.game.ChangeClient(ClientType.Doom);
            }

            MoveWithVelocity(level.walls);
        }

        public void Hurt(float amount)
        {
            health -= amount;

            // Health starts at 20 and the client deals 1 per bullet, so the twentieth hit ends the
            // game.
            if (health <= 0)
            {
                Program.game.End();
            }
        }

        /// <summary>
        /// Pushes out of each overlapping wall in list order; a later push can move the player back
        /// into an earlier wall.
        /// </summary>
        public void MoveOutOfEverything(List<Wall> walls)
        {
            for (int i = 0; i < walls.Count; i++)
            {
                Line line = new Line(walls[i].p1, walls[i].p2);
                if(Calc.CircleVLine(ColCircle, line, out _, out _))
                {
                    SolveCollisionWithLine(line);
                }
            }
        }

        /// <summary>
        /// Finds the point where the perpendicular from the centre meets the wall's line. If it
        /// falls outside the segment, one endpoint is used instead: p2 when the dot product of
        /// (closest - p1) and (p2 - p1) is at least 0.5, otherwise p1. The centre is then placed
        /// exactly one radius from that point.
        /// </summary>
        void SolveCollisionWithLine(Line line)
        {
            Vector2 closest = line.PerpPoint(position);

            if (line.IsOnLine(closest) == false)
            {
                if (Vector2.Dot(closest - line.p1, line.p2 - line.p1) >= 0.5f)
                    closest = line.p2;
                else
                    closest = line.p1;
            }

            Vector2 normal = Vector2.Normalize(position - closest);

            position = closest + normal * radius;
        }

        public void MoveWithVelocity(List<Wall> walls)
        {
            // Kept so the final velocity can be measured against the intended movement after any
            // sliding.
            Vector2 originalVelocity = velocity;

            // Each wall hit moves the player up to the wall and leaves only the remaining,
            // wall-tangent part of the step, so the loop ends on a free step or once the leftover
            // is 0.1 or shorter.
            while (velocity.Length > .1f)
            {
                Vector2 newPos;
                Vector2 colNormal;
                Vector2 newVelocity;

                if (FindCollisionDistance(walls, out newPos, out newVelocity, out colNormal))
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

            Vector2 normVelocity = Vector2.Normalize(velocity);

            // A zero velocity normalizes to NaN components; this turns that case into a zero
            // direction.
            if (float.IsNaN(normVelocity.X))
                normVelocity = Vector2.Zero;

            // Keeps the part of the original velocity that lies along the final direction:
            // original (2,2) ending along (0,1) gives (0,2).
            velocity = Vector2.Dot(originalVelocity, normVelocity) * normVelocity;

            if (velocity.Length < .1f)
            {
                velocity = Vector2.Zero;
            }
        }

        public void Draw()
        {
            int i = 0;

            // Sprite index: Down 0, Right 1, Left 2, and Up as any other value 3. The sprite is
            // drawn centred on the position.
            if (faceDir == Direction.Right)
                i = 1;
            else if (faceDir == Direction.Left)
                i = 2;
            else if (faceDir == Direction.Down)
                i = 0;
            else
                i = 3;

            Texture2D t = TextureHandler.GetTexture("Sprites/Player/dude" + i + ".png");
            My.Draw(t, position - t.Size / 2, t.Size, Color.White);
        }

        /// <summary>
        /// Returns true when no wall is hit and the whole step was taken, false after a hit.
        /// Example: velocity (4,0) hitting a vertical wall at fraction 0.5 moves (2,0), is pushed 1
        /// unit along the normal (-1,0), and the leftover (2,0) projected on the tangent (0,1)
        /// gives zero, so the move stops.
        /// </summary>
        bool FindCollisionDistance(List<Wall> walls, out Vector2 newPos, out Vector2 newVelocity, out Vector2 colNormal)
        {
            bool colFound = false;
            // Distances are fractions of velocity: any hit beyond the whole step (1) is ignored,
            // since it cannot be reached this frame.
            float smallestCollision = 1;
            Vector2 closestPoint = Vector2.Zero;

            for (int i = 0; i < walls.Count; i++)
            {
                Line line = walls[i].Line;
                float dist;
                Vector2 point;

                if (Calc.CircleVLineContinuous(ColCircle, line, velocity, out dist, out _, out point))
                {
                    // Only the nearest hit along the step is kept.
                    if (dist < smallestCollision)
                    {
                        smallestCollision = dist;
                        closestPoint = point;
                        colFound = true;
                    }
                }
            }

            if (!colFound)
            {
                newPos = position + velocity;
                newVelocity = velocity;
                colNormal = Vector2.Zero;
                return true;
            }
            else
            {
                // Moves up to just before collision
                newPos = position + velocity * smallestCollision;
                // Moves small distance away from wall
                colNormal = Vector2.Normalize(newPos - closestPoint);
                newPos += colNormal * SMALL_DISTANCE;
                // Moves velocity along tangent of wall line
                newVelocity = Vector2.Dot(velocity * (1 - smallestCollision), colNormal.PerpendicularRight) * colNormal.PerpendicularRight;
                return false;
            }
        }
    }
}
