/*
 * Runs the Doom-style scene. The constructor starts the music, sets fixed OpenGL state, loads the
 * walls, spawns one enemy and joins nearby wall ends. Each update moves the player first, then the
 * enemies, separating overlapping pairs and dropping dead ones. It then moves the bullets, which
 * hurt the first enemy they touch, and ends with base.Update. Draw builds a perspective camera
 * from the player and renders the level, enemies and bullets in that order.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace solleRen.Doom
{
    class DoomClient : Client
    {
        public Level level;
        Player player;
        public List<Enemy> enemies;
        public List<Bullet> bullets;

        public DoomClient(GameWindow window)
            : base(window)
        {
            MusicHandler.PlaySong("Musc/d.wav", true, false, 120);

            GL.Enable(EnableCap.Texture2D);
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            // The alpha test discards texels with alpha below 0.5 before they write depth, so the
            // transparent parts of sprites don't hide what lies behind them.
            GL.Enable(EnableCap.AlphaTest);
            GL.AlphaFunc(AlphaFunction.Gequal, 0.5f);
            // Culling is off so that walls and the billboard quads show from both sides, whatever
            // their winding.
            GL.Disable(EnableCap.CullFace);
            GL.Enable(EnableCap.DepthTest);
            GL.DepthFunc(DepthFunction.Lequal);

            player = new Player(this, new Vector2(60, 60));
            level = new Level("Content/Other/DoomWalls.txt");
            enemies = new List<Enemy>();
            bullets = new List<Bullet>();

            enemies.Add(new Enemy1(new Vector2(20, 20)));

            // Wall endpoints closer than 10 units are pulled to a shared midpoint so neighbouring
            // walls meet without gaps.
            for (int i = 0; i < this.level.walls.Count; i++)
            {
                // Every ordered pair is checked, so each pair is met twice. Example: p1 ends at
                // (0,0) and (6,0) are both set to (3,0); a point may move again when later pairs
                // merge with it.
                for (int j = 0; j < this.level.walls.Count; j++)
                {
                    if (i == j)
                        continue;

                    if ((this.level.walls[i].p1 - this.level.walls[j].p1).Length < 10)
                    {
                        this.level.walls[i].p1 = (this.level.walls[i].p1 + this.level.walls[j].p1) / 2;
                        this.level.walls[j].p1 = this.level.walls[i].p1;
                        Console.WriteLine("Merged");
                    }
                    if ((this.level.walls[i].p2 - this.level.walls[j].p1).Length < 10)
                    {
                        this.level.walls[i].p2 = (this.level.walls[i].p2 + this.level.walls[j].p1) / 2;
                        this.level.walls[j].p1 = this.level.walls[i].p2;
                        Console.WriteLine("Merged");
                    }

                    if ((this.level.walls[i].p1 - this.level.walls[j].p2).Length < 10)
                    {
                        this.level.walls[i].p1 = (this.level.walls[i].p1 + this.level.walls[j].p2) / 2;
                        this.level.walls[j].p2 = this.level.walls[i].p1;
                        Console.WriteLine("Merged");
                    }
                    if ((this.level.walls[i].p2 - this.level.walls[j].p2).Length < 10)
                    {
                        this.level.walls[i].p2 = (this.level.walls[i].p2 + this.level.walls[j].p2) / 2;
                        this.level.walls[j].p2 = this.level.walls[i].p2;
                        Console.WriteLine("Merged");
                    }
                }
            }
        }

        public override void Update()
        {
            player.Update();

            
            // Pressing E spawns an extra enemy at the player's position.
            if (My.KeyPress(Key.E)) enemies.Add(new Enemy1(player.position));
            
            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i].alive)
                {
                    enemies[i].Update(player.position, level);

                    // Starting at i + 1 handles each pair once.
                    for (int j = i + 1; j < enemies.Count; j++)
                    {
                        if (enemies[j].alive)
                        {
                            if (enemies[j].ColCircle.Intersects(enemies[i].ColCircle))
                            {
                                // Each enemy is pushed apart by half the overlap. Example: two
                                // enemies of radius 5 that are 6 apart overlap by 4, so each moves
                                // 2 along the line between them. Coincident centres use the X axis
                                // as the push direction.
                                Vector2 disp = enemies[j].position - enemies[i].position;
                                float l = disp.Length;
                                disp = l > 0 ? disp / l : Vector2.UnitX;
                                l = (enemies[i].radius + enemies[j].radius) - l;
                                l = Math.Abs(l);
                                enemies[i].position -= disp * l / 2;
                                enemies[j].position += disp * l / 2;
                            }
                        }
                    }
                }
                else
                {
                    // The decrement keeps the loop at the same index, because the next enemy has
                    // shifted into it.
                    enemies.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < bullets.Count; i++)
            {
                if (bullets[i].alive)
                {
                    bullets[i].Update(level);

                    for (int j = 0; j < enemies.Count; j++)
                    {
                        // A bullet damages only the first intersecting enemy, then is removed. The
                        // break stops the inner loop from reading the removed index.
                        if (bullets[i].ColCircle.Intersects(enemies[j].ColCircle))
                        {
                            enemies[j].Hurt(1);
                            bullets.RemoveAt(i);
                            AudioHandler.PlaySoundEffect(Bullet.sHits[0], 1);
                            i--;
                            break;
                        }
                    }
                }
                else
                {
                    bullets.RemoveAt(i);
                    i--;
                }
            }

            base.Update();
        }

        public override void Draw()
        {
            base.Draw();
            
            GL.ClearColor(Color.FromArgb(5, 5, 25));
            GL.ClearDepth(1.0f);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            GL.MatrixMode(MatrixMode.Projection);
            // 45 degrees in radians is about 0.785. The near plane at 1 clips anything closer than
            // one unit to the camera.
            float fov = 45 * (float)Math.PI / 180;
            Matrix4 projection = Matrix4.CreatePerspectiveFieldOfView(fov, window.ClientSize.Width / (float)window.ClientSize.Height, 1.0f, 1000.0f);
            GL.LoadMatrix(ref projection);

            GL.MatrixMode(MatrixMode.Modelview);
            // The up vector is +Y, so the 2D game plane maps X to X and Y to Z, which is how every
            // Vertex3 call here places objects.
            Matrix4 lookat = Matrix4.LookAt(player.PlayerPos, player.PlayerLookAt, new Vector3(0, 1, 0));
            GL.LoadMatrix(ref lookat);

            level.Draw();
            for (int i = 0; i < enemies.Count; i++)
            {
                enemies[i].Draw(player.position);
            }

            for (int i = 0; i < bullets.Count; i++)
            {
                bullets[i].Draw(player.position);
            }

            GL.Flush();

            // The frame is shown only after the level, enemies and bullets have all been drawn
            // into the back buffer.
            window.SwapBuffers();
        }
    }
}
