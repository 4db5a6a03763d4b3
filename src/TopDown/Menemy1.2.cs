using System;
using System.Collections.Generic;
using System.Drawing;
using ClipperLib;
using OpenTK;

namespace solleRen.TopDown
{
    /// <summary>
    /// Enemy that walks toward the player from afar and backs away once within 128 units.
    /// </summary>
    class Menemy1 : Menemy
    {
        float speed;

        public Menemy1(TopDownClient client, Vector2 startPos) : base(client, startPos)
        {
            radius = 10;
            speed = 2;
            health = 2;
        }

        public override void Update(Vector2 playerPos, Level level)
        {
            // The 128 threshold makes the enemy hover at that distance, moving towards and then
            // away from the player.
            if(Vector2.Distance(position, playerPos) > 128)
            {
                Vector2 targ = playerPos - position;
                targ.Normalize();
                velocity = targ * speed;
            }
            else
            {
                Vector2 targ = playerPos - position;
                targ.Normalize();
                velocity = -targ * speed;
            }
            MoveWithVelocity(level.walls);
        }

        public void MoveWithVelocity(List<Wall> walls)
        {
            Vector2 originalVelocity = velocity;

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

            if (float.IsNaN(normVelocity.X))
                normVelocity = Vector2.Zero;

            velocity = Vector2.Dot(originalVelocity, normVelocity) * normVelocity;

            if (velocity.Length < .1f)
            {
                velocity = Vector2.Zero;
            }
        }

        public override void Draw(Vector2 playerPos)
        {
            // Skips drawing beyond 500 units from the player.
            if(Vector2.Distance(position, playerPos) < 500)
            {
                // The offset of 10 per axis centres the sprite on a radius-10 circle.
                My.Draw("Sprites/Enemies/" + "enemy.png", position - (Vector2.One * 10), Color.White);
            }
        }

        bool FindCollisionDistance(List<Wall> walls, out Vector2 newPos, out Vector2 newVelocity, out Vector2 colNormal)
        {
            bool colFound = false;
            float smallestCollision = velocity.Length;
            Vector2 tempColNormal = Vector2.Zero;

            for (int i = 0; i < walls.Count; i++)
            {
                Line line = walls[i].Line;
                float dist;
                float normalComp;
                Vector2 normal;

                if (Calc.CircleVLineContinuous(ColCircle, line, velocity, out dist, out normalComp, out normal))
                {
                    // This copy ranks hits by normalComp, not dist as the player's does, and uses
                    // it to scale the step.
                    if (normalComp < smallestCollision)
                    {
                        smallestCollision = normalComp;
                        tempColNormal = normal;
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
                colNormal = Vector2.Normalize(newPos - tempColNormal);
                newPos += colNormal * Player.SMALL_DISTANCE;
                // Moves velocity along tangent of wall line
                newVelocity = Vector2.Dot(velocity * (1 - smallestCollision), colNormal.PerpendicularRight) * colNormal.PerpendicularRight;
                return false;
            }
        }
    }
}
