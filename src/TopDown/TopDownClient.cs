/*
 * Runs the top-down stage. The constructor starts the music, sets up GL blending and the alpha
 * test, and builds the camera, the player, and the level from a wall file and a background. It
 * then adds one Menemy1 per enemy position in the level. Each Update moves the player and then the
 * enemies, pushes overlapping enemies apart and drops dead ones. It then moves bullets, which hurt
 * enemies (unless Money) or the player (unless Chip), and finally centres the camera on the
 * player. Draw layers level, bullets, enemies and player in that order, so later ones cover
 * earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using QuickFont;

namespace solleRen.TopDown
{
    class TopDownClient : Client
    {
        public View2D view;

        Player player;

        public Level level;

        public List<Menemy> enemies;
        public List<Bullet> bullets;

        Vector2 startPos;

        /// <summary>
        /// When true, Draw previews a wall from startPos to the mouse.
        /// </summary>
        bool creating = false;

        public TopDownClient(GameWindow window) : base(window)
        {
            MusicHandler.PlaySong("Musc/boss.wav", true, false, 120);

            GL.Enable(EnableCap.Texture2D);
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

            // Pixels with alpha of 0.5 or less are discarded, so sprite edges are cut off rather
            // than partly blended.
            GL.Enable(EnableCap.AlphaTest);
            GL.AlphaFunc(AlphaFunction.Greater, 0.5f);

            view = new View2D(window, Vector2.Zero, 10, 1f, 0);

            player = new Player(this, new Vector2(469, 1137));

            level = new Level("Content/Other/TopDownWalls.txt", "Sprites/Backgrounds/level.png");

            // The camera is held inside the background's pixel size times 5.
            view.EnableLimits(true, 0, 0, level.background.Width * 5, level.background.Height * 5);

            enemies = new List<Menemy>();

            for(int i = 0; i < level.ePositions.Count; i++)
            {
                enemies.Add(new Menemy1(this, level.ePositions[i]));
            }

            bullets = new List<Bullet>();
        }

        public override void Update()
        {
            player.Update(level);

            // The other mouse button (false), not the player's shot button (true), spawns an enemy
            // at the mouse.
            if(My.MousePress(false))
            {
                enemies.Add(new Menemy1(this, view.MousePos));
            }

            // Update enimies and their collisions
            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i].alive)
                {
                    enemies[i].Update(player.position, level);

                    // Each pair is checked once per frame, only when both enemies are alive.
                    for (int j = i + 1; j < enemies.Count; j++)
                    {
                        if (enemies[j].alive && enemies[j].ColCircle.Intersects(enemies[i].ColCircle))
                        {
                            Vector2 dif = enemies[j].position - enemies[i].position;
                            float length = dif.Length;
                            // Two enemies at the exact same position are pushed apart along x.
                            dif = length > 0 ? dif / length : Vector2.UnitX;
                            // Overlap is the sum of the radii minus the distance, and each enemy
                            // moves half of it. Example: radii 10 and 10 at distance 15 overlap by
                            // 5, so each moves 2.5 apart and they end 20 apart.
                            length = -(length - enemies[i].radius - enemies[j].radius);
                            length = Math.Abs(length);
                            
                            enemies[i].position -= dif * length / 2;
                            enemies[j].position += dif * length / 2;
                        }
                    }
                }
                else
                {
                    // After removal the next enemy shifts into index i, so i is stepped back to
                    // avoid skipping it.
                    enemies.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < bullets.Count; i++)
            {
                if(bullets[i].alive)
                {
                    bullets[i].Update(level);

                    // Does this bullet hit an enemy? (and is the bullet not money)
                    bool hit = false;
                    // A bullet hurts only the first enemy in list order that it overlaps, for 1
                    // damage, and is removed at once.
                    for (int k = 0; k < enemies.Count; k++)
                    {
                        if (!(bullets[i] is Money) &&
                            bullets[i].ColCircle.Intersects(enemies[k].ColCircle))
                        {
                            enemies[k].Hurt(1);
                            bullets[i].Destroy();
                            bullets.RemoveAt(i);
                            i--;
                            hit = true;
                            break;
                        }
                    }
                    // Bullet i is already gone, and index i now holds the next bullet.
                    if (hit) continue;

                    // Does it hit the player, (and is the bullet) not a chip?
                    if(!(bullets[i] is Chip) && 
                        bullets[i].ColCircle.Intersects(player.ColCircle))
                    {
                        player.Hurt(1);
                        bullets[i].Destroy();
                        bullets.RemoveAt(i);
                        i--;
                    }
                }
                else
                {
                    bullets.RemoveAt(i);
                    i--;
                }
            }
            
            view.positionGoto = player.position;
            view.BasicMovement(5);
            view.Update();

            base.Update();
        }
        
        public override void Draw()
        {
            base.Draw();

            QFont.ForceViewportRefresh();

            GL.ClearColor(Color.FromArgb(5, 5, 25));
            GL.Clear(ClearBufferMask.ColorBufferBit);

            view.ApplyTransform();

            // Draw what the wall would look like, the wall hasn't been created yet
            if (creating)
            {
                // The preview wall is added only for the level's own drawing and removed right
                // after, so it never stays in the wall list used for collision.
                level.walls.Add(new Wall(startPos, view.MousePos));
            }

            level.Draw();

            if (creating)
            {
                level.walls.RemoveAt(level.walls.Count - 1);
            }

            // Each bullet and enemy is given the player's position when drawn.
            for (int i = 0; i < bullets.Count; i++)
            {
                bullets[i].Draw(player.position);
            }

            for(int i = 0; i < enemies.Count; i++)
            {
                enemies[i].Draw(player.position);
            }
            
            player.Draw();

            GL.Flush();
            window.SwapBuffers();
        }
    }

    /// <summary>
    /// A wall segment between two points; Line builds a new Line on each read.
    /// </summary>
    class Wall
    {
        public Vector2 p1;
        public Vector2 p2;

        public Wall(Vector2 p1, Vector2 p2)
        {
            this.p1 = p1;
            this.p2 = p2;
        }

        public Line Line { get { return new Line(p1, p2);} }
    }
}
