using OpenTK;

namespace solleRen
{
    /// <summary>
    /// A GL texture and its size in pixels.
    /// </summary>
    class Texture2D
    {
        public int Id { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public Vector2 Size { get { return new Vector2(Width, Height); } }

        public Texture2D(int id, int width, int height)
        {
            Id = id;
            Width = width;
            Height = height;
        }
    }
}
