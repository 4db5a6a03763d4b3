using OpenTK;

namespace solleRen
{
    class Circle
    {
        public Vector2 position;
        public float radius;

        public Circle(Vector2 position, float radius)
        {
            this.position = position;
            this.radius = radius;
        }

        /// <summary>
        /// True when the two circles overlap; circles that only touch do not.
        /// </summary>
        public bool Intersects(Circle other)
        {
            return (position - other.position).Length < radius + other.radius;
        }
    }
}
