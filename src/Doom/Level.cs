/*
 * Loads wall segments from a text file, saves them back in the same format, and draws the scene
 * geometry. The file holds one "x,y" point per line, and each two consecutive lines form one wall.
 * Draw lays a floor at height 0 and a ceiling at 20, both spanning -10 to 3000 on X and Z, then
 * draws each wall as a 20-high textured quad between its endpoints.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace solleRen.Doom
{
    class Level
    {
        public List<Wall> walls;

        public Level(string wallFile)
        {
            walls = new List<Wall>();

            using (System.IO.StreamReader r = new System.IO.StreamReader(wallFile))
            {
                // p1 holds the first point of a pair until its partner is read. An odd final line
                // is never paired, so it adds no wall.
                string line = ""; Vector2 p1 = Vector2.Zero; bool hasValue = false;
                while (!r.EndOfStream)
                {
                    line = r.ReadLine();
                    // Everything before the comma is x, and everything after it is y.
                    int commaIndex = line.IndexOf(',');
                    // Numbers use the invariant culture, as in Save, so the comma only separates x
                    // and y whatever the system's decimal separator.
                    float x = float.Parse(line.Substring(0, commaIndex), CultureInfo.InvariantCulture);
                    commaIndex++;
                    float y = float.Parse(line.Substring(commaIndex), CultureInfo.InvariantCulture);

                    if (hasValue)
                    {
                        walls.Add(new Wall(p1, new Vector2(x, y), "Sprites/Textures/wall.png"));

                        hasValue = false;
                        p1 = Vector2.Zero;
                    }
                    else
                    {
                        hasValue = true;
                        p1 = new Vector2(x,y);
                    }
                }
            }
        }

        public void Save(string wallFile)
        {
            using (System.IO.StreamWriter w = new System.IO.StreamWriter(wallFile))
            {
                for (int i = 0; i < this.walls.Count; i++)
                {
                    // Each wall is written as two lines, p1 then p2, which is the pairing the
                    // constructor reads back.
                    w.WriteLine(this.walls[i].p1.X.ToString(CultureInfo.InvariantCulture) + "," + this.walls[i].p1.Y.ToString(CultureInfo.InvariantCulture));
                    w.WriteLine(this.walls[i].p2.X.ToString(CultureInfo.InvariantCulture) + "," + this.walls[i].p2.Y.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        public void Draw()
        {
            GL.BindTexture(TextureTarget.Texture2D, TextureHandler.GetTexture("Sprites/Textures/carpet.png").Id);

            GL.Begin(PrimitiveType.Quads);
            GL.Color3(Color.White);

            // Floor
            GL.TexCoord2(0, 0);
            GL.Vertex3(-10, 0, -10);
            GL.TexCoord2(30, 0);
            GL.Vertex3(3000, 0, -10);
            GL.TexCoord2(30, 30);
            GL.Vertex3(3000, 0, 3000);
            GL.TexCoord2(0, 30);
            GL.Vertex3(-10, 0, 3000);

            GL.End();

            GL.BindTexture(TextureTarget.Texture2D, TextureHandler.GetTexture("Sprites/Textures/ceiling.png").Id);

            GL.Begin(PrimitiveType.Quads);
            GL.Color3(Color.White);

            // Ceiling
            GL.TexCoord2(0, 0);
            GL.Vertex3(-10, 20, -10);
            GL.TexCoord2(30, 0);
            GL.Vertex3(3000, 20, -10);
            GL.TexCoord2(30, 30);
            GL.Vertex3(3000, 20, 3000);
            GL.TexCoord2(0, 30);
            GL.Vertex3(-10, 20, 3000);

            GL.End();

            for (int i = 0; i < this.walls.Count; i++)
            {
                GL.BindTexture(TextureTarget.Texture2D, this.walls[i].texture.Id);
                // The horizontal texture coordinate grows with the wall's length, repeating every
                // 50 units. Example: a 125-unit wall ends at 2.5, and the texture is drawn two and
                // a half times.
                float length = (this.walls[i].p2 - this.walls[i].p1).Length;
                GL.Begin(PrimitiveType.Quads);
                GL.Color3(Color.White);

                GL.TexCoord2(0, 0);
                GL.Vertex3(this.walls[i].p1.X, 20, this.walls[i].p1.Y);
                GL.TexCoord2(length / 50, 0);
                GL.Vertex3(this.walls[i].p2.X, 20, this.walls[i].p2.Y);
                GL.TexCoord2(length / 50, 1);
                GL.Vertex3(this.walls[i].p2.X, 0, this.walls[i].p2.Y);
                GL.TexCoord2(0, 1);
                GL.Vertex3(this.walls[i].p1.X, 0, this.walls[i].p1.Y);
                GL.End();
            }
        }
    }
}
