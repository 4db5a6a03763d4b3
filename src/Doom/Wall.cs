/*
 * Stores a straight wall between two floor points, loads its texture by name when built, and gives
 * the segment as a Line for collisions.
 */
using QuickFont;
using OpenTK;
using OpenTK.Graphics;

namespace solleRen.Doom
{
    class Wall
    {
        public Vector2 p1;
        public Vector2 p2;

        public Texture2D texture;


        public Wall(Vector2 p1, Vector2 p2, string texture)
        {
            this.p1 = p1;
            this.p2 = p2;
            this.texture = TextureHandler.GetTexture(texture);
        }

        /// <summary>
        /// Builds a new Line on every call, so it always reflects the current p1 and p2.
        /// </summary>
        public Line Line
        {
            get
            {
                return new Line(p1, p2);
            }
        }
    }
}
