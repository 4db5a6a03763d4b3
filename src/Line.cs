using OpenTK;

namespace solleRen
{
    /// <summary>
    /// Segment from p1 to p2, or the whole line through them when infinite.
    /// </summary>
    class Line
    {
        public Vector2 p1;
        public Vector2 p2;
        bool infinite;

        public Line(Vector2 p1, Vector2 p2, bool infinite = false)
        {
            this.p1 = p1;
            this.p2 = p2;
            this.infinite = infinite;
        }

        /// <summary>
        /// Foot of the perpendicular from point to the line through p1 and p2.
        /// </summary>
        public Vector2 PerpPoint(Vector2 point)
        {
            Vector2 dir = p2 - p1;
            return p1 + dir * (Vector2.Dot(point - p1, dir) / dir.LengthSquared);
        }

        /// <summary>
        /// Whether a point of the line through p1 and p2 lies between them.
        /// </summary>
        public bool IsOnLine(Vector2 point)
        {
            Vector2 dir = p2 - p1;
            float along = Vector2.Dot(point - p1, dir) / dir.LengthSquared;
            return infinite || (along >= 0 && along <= 1);
        }

        /// <summary>
        /// Whether the two lines cross, and where; parallel lines never do.
        /// </summary>
        public bool Intersects(Line other, out Vector2 intersection)
        {
            Vector2 dir = p2 - p1;
            Vector2 otherDir = other.p2 - other.p1;
            float cross = dir.X * otherDir.Y - dir.Y * otherDir.X;
            intersection = Vector2.Zero;
            if (cross == 0)
                return false;

            Vector2 start = other.p1 - p1;
            intersection = p1 + dir * ((start.X * otherDir.Y - start.Y * otherDir.X) / cross);
            return IsOnLine(intersection) && other.IsOnLine(intersection);
        }
    }
}
