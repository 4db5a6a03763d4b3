/*
 * A circular mover that slides along wall segments. Each Update recomputes whether the straight
 * line to the player crosses any wall, then moves by the current velocity. When the swept circle
 * meets a wall, it stops at the contact point and keeps only the part of the remaining motion that
 * runs along the wall. Subclasses set velocity before calling base.Update. Hurt lowers health and
 * marks the enemy dead at zero, and DoomClient then removes it.
 */
using OpenTK;
using System;
using System.Collections.Generic;

namespace solleRen.Doom
{
    class Enemy
    {
        /// <summary>
        /// After a hit, the enemy is pushed this far along the wall normal so the next sweep does
        /// not start touching the same wall.
        /// </summary>
        public static float SMALL_DISTANCE = 1f;

        public Vector2 position;
        public Vector2 velocity;
        public float radius;
        public float health;
        public bool alive;
        protected bool canSee;

        public Circle ColCircle
        {
            get
            {
                return new Circle(position, radius);
            }
        }

        public Enemy(Vector2 startPos, float radius)
        {
            this.position = startPos;
            this.radius = radius;
            this.velocity = Vector2.Zero;
            this.health = 3;
            this.alive = true;
            this.canSee = false;
        }

        public virtual void Update(Vector2 playerPos, Level level)
        {
            // The result is used by the next subclass Update, because subclasses read canSee
            // before calling this method.
            canSee = true;

            Line lineToPlayer = new Line(position, playerPos, false);
            for (int i = 0; i < level.walls.Count; i++)
            {
                if (lineToPlayer.Intersects(level.walls[i].Line, out _))
                {
                    canSee = false;
                    break;
                }
            }

            MoveWithVelocity(level.walls);
        }

        public void Hurt(float amount)
        {
            health -= amount;
            if (health <= 0) alive = false;
        }

        public virtual void Draw(Vector2 playerPos)
        {
        }

        

        public void MoveOutOfEverything(List<Wall> walls)
        {
            for (int i = 0; i < walls.Count; i++)
            {
                Line line = new Line(walls[i].p1, walls[i].p2, false);
                if (Calc.CircleVLine(this.ColCircle, line, out _, out _))
                {
                    SolveCollisionWithLine(line);
                }
            }
        }
        /// <summary>
        /// Finds the nearest point on the segment, using an endpoint when the perpendicular foot
        /// lies off it, then places the centre exactly one radius from that point.
        /// </summary>
        private void SolveCollisionWithLine(Line line)
        {
            Vector2 perpPoint = line.PerpPoint(this.position);

            if (!line.IsOnLine(perpPoint))
            {
                // The dot product is not normalized by the segment length, so any off-segment foot
                // on the p2 side past 0.5 picks p2.
                if (Vector2.Dot(perpPoint - line.p1, line.p2 - line.p1) >= 0.5f)
                    perpPoint = line.p2;
                else
                    perpPoint = line.p1;
            }

            Vector2 norm = Vector2.Normalize(position - perpPoint);

            this.position = perpPoint + norm * this.radius;
        }

        /// <summary>
        /// Repeats sweep steps while more than 0.1 of motion remains. A free step or a zero
        /// remainder ends the loop; each wall hit slides the enemy along that wall with the
        /// leftover motion.
        /// </summary>
        public void MoveWithVelocity(List<Wall> walls)
        {
            Vector2 origVelocity = velocity;

            while (velocity.Length > 0.1f)
            {
                Vector2 newPos, newVelocity, colNormal;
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

            // A zero velocity normalizes to NaN, which is treated as no direction, so the velocity
            // becomes zero.
            Vector2 direction = Vector2.Normalize(velocity);
            if (float.IsNaN(direction.X)) direction = Vector2.Zero;
            // The final velocity is the original velocity projected onto the last slide direction,
            // so speed lost against walls is not carried into the next step.
            this.velocity = Vector2.Dot(origVelocity, direction) * direction;

            if (velocity.Length < 0.1f)
            {
                this.velocity = Vector2.Zero;
            }
        }
        /// <summary>
        /// Returns true with the full step when no wall is hit within one velocity length.
        /// Otherwise it returns false with the contact position and the sliding remainder.
        /// </summary>
        private bool FindCollisionDistance(List<Wall> walls, out Vector2 newPos, out Vector2 newVelocity, out Vector2 colNormal)
        {
            bool colDetected = false;
            // Distances are fractions of velocity, so only hits within the whole step (1) are
            // accepted and a wall beyond this step's reach is ignored.
            float closestDistance = 1;
            Vector2 closestPoint = Vector2.Zero;

            for (int i = 0; i < walls.Count; i++)
            {
                Line line = walls[i].Line;
                float distance;
                Vector2 point;
                if (Calc.CircleVLineContinuous(this.ColCircle, line, this.velocity, out distance, out _, out point))
                {
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        closestPoint = point;
                        colDetected = true;
                    }
                }
            }

            if (!colDetected)
            {
                newPos = position + velocity;
                newVelocity = velocity;
                colNormal = Vector2.Zero;
                return true;
            }

            newPos = position + velocity * closestDistance;
            colNormal = Vector2.Normalize(newPos - closestPoint);
            newPos = newPos + colNormal * SMALL_DISTANCE;
            // Example: velocity (0.5, 0) hitting at distance 0.5 with normal (0,1) leaves (0.25,
            // 0). Projected onto the tangent (1,0), that stays (0.25, 0).
            newVelocity = Vector2.Dot(velocity * (1.0f - closestDistance), colNormal.PerpendicularRight) * colNormal.PerpendicularRight;
            return false;
        }
    }
}
