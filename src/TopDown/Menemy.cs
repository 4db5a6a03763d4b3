/*
 * Base top-down enemy. Each Update it checks whether it is on screen with a clear line of sight to
 * the player, which sets activated; this code never clears it. It then moves by its velocity
 * against the walls by sweeping its circle, stopping at the nearest hit, stepping off by
 * SMALL_DISTANCE, and sliding along the wall with the remaining motion until that motion is
 * negligible. Subclasses set velocity.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OpenTK;

namespace solleRen.TopDown
{
    partial class Menemy
    {
        /// <summary>
        /// Gap left between the circle and a wall after a collision, so the next sweep starts clear
        /// of the wall.
        /// </summary>
        public static float SMALL_DISTANCE = 1;

        protected TopDownClient client;

        public Vector2 position;
        public Vector2 velocity;
        public float radius;
        public float health;
        public bool alive;

        public bool activated;
        protected bool canSee;

        public Circle ColCircle { get { return new Circle(position, radius); } }

        public Texture2D texture;

        public Menemy(TopDownClient client, Vector2 startPos, float radius, Texture2D texture)
        {
            this.texture = texture;
            this.client = client;
            position = startPos;
            this.radius = radius;
            velocity = Vector2.Zero;
            health = 3;
            alive = true;
            canSee = false;
            activated = false;
        }

        public virtual void Update(Vector2 playerPos, Level level)
        {
            if (client.view.ViewPort.Contains(position.X, position.Y)) //If can be seen
            {
                canSee = true;
                Line los = new Line(position, playerPos, false);
                for (int i = 0; i < level.walls.Count; ++i)
                {
                    if (los.Intersects(level.walls[i].Line, out _))
                    {
                        canSee = false;
                        break;
                    }
                }

                if (canSee)
                    activated = true;
            }

            MoveWithVelocity(level.walls);
        }

        public virtual void Draw(Vector2 playerPos)
        {
            My.Draw(texture, position - texture.Size / 2, texture.Size);
        }

        public void MoveOutOfEverything(List<Wall> walls)
        {
            for (int i = 0; i < walls.Count; ++i)
            {
                Line l = new Line(walls[i].p1, walls[i].p2, false);

                if (Calc.CircleVLine(ColCircle, l, out _, out _))
                {
                    SolveCollisionWithLine(l);
                }
            }
        }

        private void SolveCollisionWithLine(Line line)
        {
            // The circle is pushed out from a point on the segment: the perpendicular foot if it
            // lies on the segment, otherwise an endpoint picked by the dot-product test. It is
            // then placed exactly radius away along the normal.
            Vector2 perpPoint = line.PerpPoint(position);
            if (!line.IsOnLine(perpPoint))
            {
                if (Vector2.Dot(perpPoint - line.p1, line.p2 - line.p1) >= 0.5f)
                    perpPoint = line.p2;
                else
                    perpPoint = line.p1;
            }

            Vector2 normal = Vector2.Normalize(position - perpPoint);
            position = perpPoint + normal * radius;
        }

        public void MoveWithVelocity(List<Wall> walls)
        {
            Vector2 originalVelocity = velocity;
            while (velocity.Length > .1f)
            { 
                Vector2 newPos, newVel, colNormal;
                if (FindCollisionDistance(walls, out newPos, out newVel, out colNormal))
                {
                    position = newPos;
                    velocity = newVel;
                    break;
                }

                position = newPos;
                velocity = newVel;
            }

            // Example: a velocity of (4, 0) into a wall across its path, hit at 0.25, moves the
            // enemy 1 to the wall and steps it back SMALL_DISTANCE. The slide velocity is zero, so
            // the loop ends, and normalizing zero gives NaN, which becomes a zero direction.
            Vector2 direction = Vector2.Normalize(velocity);
            if (float.IsNaN(direction.X))
                direction = Vector2.Zero;
            // The kept velocity is the original velocity projected onto the final direction, so a
            // slide keeps only the component along the wall.
            velocity = Vector2.Dot(originalVelocity, direction) * direction;
            if (velocity.Length < .1f)
            {
                velocity = Vector2.Zero;
            }
        }

        private bool FindCollisionDistance(List<Wall> walls, out Vector2 newPos, out Vector2 newVelocity, out Vector2 colNormal)
        {
            bool collision = false;
            // The code treats d as a fraction of this step's velocity, so only hits with d below 1
            // count, and the smallest one wins.
            float minDist = 1;
            Vector2 intersection = Vector2.Zero;
            for (int i = 0; i < walls.Count; ++i)
            {
                Line l = walls[i].Line;
                float d;
                Vector2 inter;
                if (Calc.CircleVLineContinuous(ColCircle, l, velocity, out d, out _, out inter))
                {
                    if (d < minDist)
                    {
                        minDist = d;
                        intersection = inter;
                        collision = true;
                    }
                }
            }
            // Returns true when nothing was hit and the full step was taken, and false when a wall
            // cut the move short.
            if (!collision)
            {
                newPos = position + velocity;
                newVelocity = velocity;
                colNormal = Vector2.Zero;
                return true;
            }
            else
            {
                newPos = position + velocity * minDist;
                colNormal = Vector2.Normalize(newPos - intersection);
                newPos += colNormal * SMALL_DISTANCE;
                newVelocity = Vector2.Dot(velocity * (1 - minDist), colNormal.PerpendicularRight) * colNormal.PerpendicularRight;
                return false;
            }
        }
    }
}
