using System.Drawing;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace solleRen
{
    /// <summary>
    /// Top-down camera: its position sits at the window's centre, it eases after positionGoto, and
    /// it can be kept inside a rectangle of the world.
    /// </summary>
    class View2D
    {
        GameWindow window;
        Vector2 position;
        public Vector2 positionGoto;
        float maxSpeed;
        float zoom;
        float rotation;

        bool limited;
        RectangleF limits;

        /// <summary>
        /// maxSpeed caps the distance eased per update; rotation is in radians.
        /// </summary>
        public View2D(GameWindow window, Vector2 startPosition, float maxSpeed, float zoom, float rotation)
        {
            this.window = window;
            position = startPosition;
            positionGoto = startPosition;
            this.maxSpeed = maxSpeed;
            this.zoom = zoom;
            this.rotation = rotation;
        }

        /// <summary>
        /// World to window pixels.
        /// </summary>
        Matrix4 Transform
        {
            get
            {
                return Matrix4.CreateTranslation(-position.X, -position.Y, 0)
                    * Matrix4.CreateRotationZ(rotation)
                    * Matrix4.CreateScale(zoom, zoom, 1)
                    * Matrix4.CreateTranslation(window.ClientSize.Width / 2f, window.ClientSize.Height / 2f, 0);
            }
        }

        public Vector2 MousePos
        {
            get { return ToWorld(My.mousePosition.X, My.mousePosition.Y); }
        }

        /// <summary>
        /// The world rectangle that the window shows.
        /// </summary>
        public RectangleF ViewPort
        {
            get
            {
                Vector2 topLeft = ToWorld(0, 0);
                Vector2 bottomRight = ToWorld(window.ClientSize.Width, window.ClientSize.Height);
                return RectangleF.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
            }
        }

        Vector2 ToWorld(float x, float y)
        {
            return Vector3.TransformPosition(new Vector3(x, y, 0), Matrix4.Invert(Transform)).Xy;
        }

        public void EnableLimits(bool enable, float minX, float minY, float maxX, float maxY)
        {
            limited = enable;
            limits = RectangleF.FromLTRB(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// Closes 1/lag of the gap to positionGoto, held inside the limits, each update, but never
        /// more than maxSpeed.
        /// </summary>
        public void BasicMovement(float lag)
        {
            Vector2 step = (Limit(positionGoto) - position) / lag;
            if (step.Length > maxSpeed)
                step = step.Normalized() * maxSpeed;
            position += step;
        }

        /// <summary>
        /// Keeps what the window shows inside the limits.
        /// </summary>
        public void Update()
        {
            position = Limit(position);
        }

        /// <summary>
        /// The nearest camera position whose view stays inside the limits.
        /// </summary>
        Vector2 Limit(Vector2 point)
        {
            if (!limited)
                return point;

            float halfWidth = window.ClientSize.Width / (2 * zoom);
            float halfHeight = window.ClientSize.Height / (2 * zoom);
            return new Vector2(MathHelper.Clamp(point.X, limits.Left + halfWidth, limits.Right - halfWidth),
                MathHelper.Clamp(point.Y, limits.Top + halfHeight, limits.Bottom - halfHeight));
        }

        public void ApplyTransform()
        {
            GL.MatrixMode(MatrixMode.Projection);
            Matrix4 projection = Matrix4.CreateOrthographicOffCenter(0, window.ClientSize.Width, window.ClientSize.Height, 0, -1, 1);
            GL.LoadMatrix(ref projection);

            GL.MatrixMode(MatrixMode.Modelview);
            Matrix4 transform = Transform;
            GL.LoadMatrix(ref transform);
        }
    }
}
