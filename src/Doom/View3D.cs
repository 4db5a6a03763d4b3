/*
 * Holds the camera eye, target and up vector, and loads them into OpenGL's fixed-function
 * projection and modelview matrices. The Position and LookAt setters move both the current point
 * and its Goto target. ApplyTransform writes out any pending GL errors after each matrix stage.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;

namespace solleRen.Doom
{
    class View3D
    {
        Vector3 position;
        Vector3 lookAt;
        public Vector3 positionGoto;
        public Vector3 lookAtGoto;
        public Vector3 upVector;

        public double MoveLag;
        public double LookLag;

        public double FieldOfViewAngle;

        public double FrontClip;
        public double BackClip;
        /// <summary>
        /// Setting this also sets positionGoto, so both hold the same point.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set
            {
                position = value;
                positionGoto = value;
            }
        }
        /// <summary>
        /// Setting this also sets lookAtGoto, so both hold the same point.
        /// </summary>
        public Vector3 LookAt
        {
            get { return lookAt; }
            set
            {
                lookAt = value;
                lookAtGoto = value;
            }
        }
        public View3D(Vector3 startPos, Vector3 lookAt)
        {
            position = startPos;
            positionGoto = startPos;
            this.lookAt = lookAt;
            lookAtGoto = lookAt;
            MoveLag = 1;
            LookLag = 1;
            FieldOfViewAngle = Math.PI / 4d;

            FrontClip = 1d;
            BackClip = 1000d;

            upVector = new Vector3(0, 1, 0);
        }
        public void Update()
        {
        }
        public void ApplyTransform()
        {
            GL.MatrixMode(MatrixMode.Projection);
            // Half of FieldOfViewAngle is passed as the vertical field of view, so the default π/4
            // gives π/8. The aspect ratio is the window's width over its height.
            Matrix4 proj = Matrix4.CreatePerspectiveFieldOfView((float)(FieldOfViewAngle / 2d), (float)My.window.Width / My.window.Height, (float)FrontClip, (float)BackClip);
            GL.LoadIdentity();
            GL.LoadMatrix(ref proj);
            ErrorCode ec;

            // GL.GetError returns one flag per call, so looping empties the queue and prints each
            // code.
            while ((ec = GL.GetError()) != ErrorCode.NoError)
            {
                Console.WriteLine(ec);
            }

            while ((ec = GL.GetError()) != ErrorCode.NoError)
            {
                Console.WriteLine(ec);
            }

            GL.MatrixMode(MatrixMode.Modelview);
            // Builds a view from the eye toward lookAt, with upVector as up.
            Matrix4 mv = Matrix4.LookAt(position, lookAt, upVector);
            GL.LoadIdentity();
            GL.LoadMatrix(ref mv);

            while ((ec = GL.GetError()) != ErrorCode.NoError)
            {
                Console.WriteLine(ec);
            }
        }
    }
}
