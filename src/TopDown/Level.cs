/*
 * Loads a top-down level from a background texture and a text file of points that become walls and
 * enemy start positions, and writes the same format back. Each non-empty line is "x,y". Lines
 * prefixed with E are enemy positions, and the other lines are taken in pairs as wall endpoints.
 * Save takes enemies from the client's current list rather than ePositions, so it stores where the
 * client's enemies are now.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

using OpenTK;

namespace solleRen.TopDown
{
    class Level
    {
        public List<Wall> walls;
        public List<Vector2> ePositions;

        public Texture2D background;
        
        public Level(string wallFile, string textureFile)
        {
            walls = new List<Wall>();
            ePositions = new List<Vector2>();

            background = TextureHandler.GetTexture(textureFile);

            using (System.IO.StreamReader reader = new System.IO.StreamReader(wallFile))
            {
                string line = "";
                Vector2 temp = Vector2.Zero;
                // True while one wall endpoint is waiting for its partner. Enemy lines between the
                // two points do not break the pair, and an unpaired last point is dropped.
                bool isEditting = false;

                while (!reader.EndOfStream)
                {
                    line = reader.ReadLine();
                    // Empty lines are skipped. A non-empty line without a comma makes IndexOf
                    // return -1, and Substring then throws.
                    if (line != "")
                    {
                        bool isEnemy = false;
                        if (line[0] == 'E')
                        {
                            isEnemy = true;
                            line = line.Substring(1);
                        }
                        int index = line.IndexOf(',');
                        // float.Parse and the ToString calls in Save both use the invariant culture,
                        // so the comma only separates the two numbers.
                        float x = float.Parse(line.Substring(0, index), CultureInfo.InvariantCulture);
                        index++;
                        float y = float.Parse(line.Substring(index), CultureInfo.InvariantCulture);

                        if (isEnemy)
                        {
                            ePositions.Add(new Vector2(x, y));
                        }
                        else
                        {
                            // For example, the lines "0,0", "E5,5", "10,0" give one wall from
                            // (0,0) to (10,0) and one enemy at (5,5).
                            if (isEditting)
                            {
                                walls.Add(new Wall(temp, new Vector2(x, y)));
                                isEditting = false;
                                temp = Vector2.Zero;
                            }
                            else
                            {
                                isEditting = true;
                                temp = new Vector2(x, y);
                            }
                        }
                    }
                }
            }
        }

        public void Save(TopDownClient client, string wallFile)
        {
            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(wallFile))
            {
                for (int i = 0; i < walls.Count; ++i)
                {
                    // Each wall becomes two consecutive lines, which the loader pairs up again.
                    writer.WriteLine(walls[i].p1.X.ToString(CultureInfo.InvariantCulture) + "," + walls[i].p1.Y.ToString(CultureInfo.InvariantCulture));
                    writer.WriteLine(walls[i].p2.X.ToString(CultureInfo.InvariantCulture) + "," + walls[i].p2.Y.ToString(CultureInfo.InvariantCulture));
                }

                for (int i = 0; i < client.enemies.Count; ++i)
                {
                    writer.WriteLine("E" + client.enemies[i].position.X.ToString(CultureInfo.InvariantCulture) + "," + client.enemies[i].position.Y.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        public void Draw(bool drawWalls = false)
        {
            // The background is drawn from the origin at five times its texture size.
            My.Draw(background, Vector2.Zero, background.Size * 5);

            // Drawing the walls is optional; the walls list is used for collision whether or not
            // it is drawn.
            if (drawWalls)
            {
                for (int i = 0; i < walls.Count; ++i)
                {
                    My.DrawLine(walls[i].p1, walls[i].p2, Color.Red);
                }
            }
        }
    }
}
