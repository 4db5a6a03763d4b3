using System;
using OpenTK;

namespace solleRen
{
    /// <summary>
    /// Circle against segment tests that movement, sight and hits rest on.
    /// </summary>
    class Calc
    {
        /// <summary>
        /// True when the circle overlaps the segment. perpPoint is the foot of the perpendicular
        /// from the centre to the line; touch is the segment's point nearest the centre, or null
        /// when they do not overlap.
        /// </summary>
        public static bool CircleVLine(Circle circle, Line line, out Vector2 perpPoint, out Vector2? touch)
        {
            perpPoint = line.PerpPoint(circle.position);
            Vector2 closest = ClosestPoint(line, circle.position);
            touch = null;
            if ((circle.position - closest).Length > circle.radius)
                return false;

            touch = closest;
            return true;
        }

        /// <summary>
        /// Sweeps the circle along velocity and is true when it touches the segment within this
        /// step, or overlaps it already (distance 0). distance is the fraction of velocity
        /// travelled up to the touch, along is where the touch falls from p1 (0) to p2 (1), and
        /// point is the segment's point touched.
        /// </summary>
        public static bool CircleVLineContinuous(Circle circle, Line line, Vector2 velocity, out float distance, out float along, out Vector2 point)
        {
            distance = float.MaxValue;
            point = Vector2.Zero;
            Vector2 dir = line.p2 - line.p1;

            Vector2 closest = ClosestPoint(line, circle.position);
            if ((circle.position - closest).Length <= circle.radius)
            {
                // Already overlapping: a hit at once, whatever the direction.
                distance = 0;
                point = closest;
            }
            else
            {
                // The side of the segment, where the circle's edge first reaches the line.
                Vector2 normal = Vector2.Normalize(dir.PerpendicularRight);
                float side = Vector2.Dot(circle.position - line.p1, normal);
                float approach = Vector2.Dot(velocity, normal);
                if (side * approach < 0)
                {
                    float t = (Math.Abs(side) - circle.radius) / Math.Abs(approach);
                    Vector2 foot = line.PerpPoint(circle.position + velocity * t);
                    if (t >= 0 && line.IsOnLine(foot))
                    {
                        distance = t;
                        point = foot;
                    }
                }

                // The ends, where the circle's edge first reaches p1 or p2.
                foreach (Vector2 end in new[] { line.p1, line.p2 })
                {
                    Vector2 offset = circle.position - end;
                    float a = velocity.LengthSquared;
                    float b = Vector2.Dot(offset, velocity);
                    float c = offset.LengthSquared - circle.radius * circle.radius;
                    float disc = b * b - a * c;
                    if (a > 0 && disc >= 0)
                    {
                        float t = (-b - (float)Math.Sqrt(disc)) / a;
                        if (t >= 0 && t < distance)
                        {
                            distance = t;
                            point = end;
                        }
                    }
                }
            }

            along = Vector2.Dot(point - line.p1, dir) / dir.LengthSquared;
            return distance <= 1;
        }

        static Vector2 ClosestPoint(Line line, Vector2 position)
        {
            Vector2 dir = line.p2 - line.p1;
            float along = MathHelper.Clamp(Vector2.Dot(position - line.p1, dir) / dir.LengthSquared, 0, 1);
            return line.p1 + dir * along;
        }
    }
}
