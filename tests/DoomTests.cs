/*
 * Tests the first-person Doom stage end to end. Each test calls Start to build a fresh client and
 * player, changes the input sets or fields, and then runs ticks or frames on the shared window. It
 * checks positions, rotation, bullets, enemy health, sound states and read-back pixels. Private
 * members are reached by their string names through Stage.Get and Stage.Set, so renaming them
 * breaks these tests.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using OpenTK;
using OpenTK.Audio.OpenAL;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using solleRen.Doom;
using Xunit;

namespace solleRen.Tests
{
    public class DoomTests
    {
        /// <summary>
        /// Both fields are set only by Start, so every test calls it first.
        /// </summary>
        DoomClient client;
        Player player;

        /// <summary>
        /// A fresh Doom stage with the cursor at the window's centre, where the mouse look
        /// leaves the view alone.
        /// </summary>
        void Start(bool keepEnemies = false)
        {
            client = Stage.Start<DoomClient>(ClientType.Doom);
            player = Stage.Get<Player>(client, "player");
            // Clearing leaves only the enemies a test adds itself; Start(true) keeps the ones
            // loaded from the level.
            if (!keepEnemies)
                client.enemies.Clear();
            Point center = Stage.window.PointToScreen(new Point(400, 300));
            Mouse.SetPosition(center.X, center.Y);
        }

        /// <summary>
        /// GL counts rows from the bottom, so y 590 is near the window's top and y 10 near its
        /// bottom.
        /// </summary>
        static Color Pixel(int x, int y)
        {
            byte[] rgba = new byte[4];
            // Mesa keeps the frame in the back buffer after the swap; its front one reads empty.
            GL.ReadBuffer(ReadBufferMode.Back);
            GL.ReadPixels(x, y, 1, 1, PixelFormat.Rgba, PixelType.UnsignedByte, rgba);
            // Alpha is dropped and FromArgb with three values gives an opaque colour, so results
            // compare equal to the expected colours built the same way.
            return Color.FromArgb(rgba[0], rgba[1], rgba[2]);
        }

        [Fact]
        public void DrawsFloorCeilingWallsAndEnemiesFromTheEye()
        {
            Start(true);
            // The room's corners are a few units apart in the file and meet once loaded.
            Vector2[] ends = client.level.walls.SelectMany(w => new[] { w.p1, w.p2 }).ToArray();
            // The first eight ends belong to the first four walls, and each must appear exactly
            // twice among all wall ends, once for each wall meeting at that corner.
            Assert.All(ends.Take(8), end => Assert.Equal(2, ends.Count(e => e == end)));

            Stage.window.Frame();
            Assert.Equal(Color.FromArgb(0x30, 0x30, 0x30), Pixel(400, 590));
            Assert.Equal(Color.FromArgb(0x80, 0x80, 0x80), Pixel(400, 300));
            Assert.Equal(Color.FromArgb(0x70, 0x40, 0x20), Pixel(400, 10));

            // The enemy stands 40 units along +X, the direction rotation 0 faces, so it fills the
            // centre pixel. Any of its three colours may land there.
            client.enemies.Add(new Enemy1(player.position + new Vector2(40, 0)));
            Stage.window.Frame();
            Color[] enemyColors = { Color.FromArgb(0xc0, 0x30, 0x30), Color.FromArgb(0xc0, 0x30, 0xc0), Color.FromArgb(0x30, 0xc0, 0xc0) };
            Assert.Contains(Pixel(400, 300), enemyColors);
        }

        [Fact]
        public void WalksStrafesAndTurnsWithKeysAndMouse()
        {
            Start();
            My.keys.Add(Key.W);
            Stage.window.Tick();
            Stage.AssertNear(new Vector2(62, 60), player.position);
            // Walking must also start the run sound.
            Assert.Equal(ALSourceState.Playing, Stage.Get<SoundEffect>(player, "sRun").State);

            Point right = Stage.window.PointToScreen(new Point(450, 300));
            Mouse.SetPosition(right.X, right.Y);
            Stage.window.Tick();
            // A cursor 50 pixels right of centre is expected to turn the view to exactly 0.5
            // radians in one tick.
            Assert.Equal(0.5f, player.rotation, 4);

            My.keys.Clear();
            My.keys.Add(Key.Left);
            My.keys.Add(Key.D);
            // Left is expected to bring rotation 0.1 back to 0 in one tick, while D moves the
            // player in the same tick.
            player.rotation = 0.1f;
            Stage.window.Tick();
            Assert.Equal(0, player.rotation, 4);
            Stage.AssertNear(new Vector2(64, 62), player.position);
        }

        [Fact]
        public void SlidesAlongWallsAndTabWalksThrough()
        {
            Start();
            // Near the east wall, which runs from about (201.5,1) to (200,200).
            player.position = new Vector2(190, 100);
            player.rotation = MathHelper.PiOver4;
            My.keys.Add(Key.W);
            Stage.window.Tick(15);
            // Over 15 ticks at 45 degrees the wall keeps the circle on its own side while the
            // other part of the motion carries on, so Y passes 115.
            Assert.True(player.position.X < 200 - player.radius);
            Assert.True(player.position.Y > 115);

            player.rotation = 0;
            My.keys.Add(Key.Tab);
            Stage.window.Tick(10);
            // With Tab held, the same wall no longer stops movement, and the player ends up past x
            // 205.
            Assert.True(player.position.X > 205);

            // Into the north-west corner: the short slide along the north wall stops at the west one.
            My.keys.Remove(Key.Tab);
            player.position = new Vector2(2.5f, 2.5f);
            player.rotation = MathHelper.DegreesToRadians(255);
            Stage.window.Tick();
            // The step at 255 degrees pushes into both walls of the corner; after it, the player's
            // circle must overlap no wall at all.
            Assert.DoesNotContain(client.level.walls, w => Calc.CircleVLine(player.ColCircle, w.Line, out _, out _));
        }

        [Fact]
        public void ALeftClickThrowsABulletThatHurtsAnEnemy()
        {
            Start();
            Enemy enemy = new Enemy1(player.position + new Vector2(15, 0));
            client.enemies.Add(enemy);
            My.buttons.Add(MouseButton.Left);
            Stage.window.Tick();

            // One tick with the left button throws exactly one bullet, and it travels at 5 units
            // along +X.
            Bullet bullet = client.bullets.Single();
            Stage.AssertNear(new Vector2(5, 0), bullet.velocity);
            Assert.Equal(ALSourceState.Playing, Stage.Get<SoundEffect>(player, "sThrow").State);

            // The second tick carries the bullet into the enemy 15 units away. The bullet is
            // removed, the enemy is left with health 2, and the first hit sound plays.
            Stage.window.Tick();
            Assert.Empty(client.bullets);
            Assert.Equal(2, enemy.health);
            Assert.Equal(ALSourceState.Playing, Bullet.sHits[0].State);
        }

        [Fact]
        public void ABulletDiesOnAWallWithAHitSound()
        {
            Start();
            Bullet bullet = new Bullet(new Vector2(190, 60), 0, 5);
            // A single update is enough for this bullet to reach the east wall and die.
            bullet.Update(client.level);

            Assert.False(bullet.alive);
            Assert.Contains(Bullet.sHits, s => s.State == ALSourceState.Playing);
        }

        [Fact]
        public void ABulletThrownAtTheWallThePlayerStandsAgainstDiesOnIt()
        {
            Start();
            // Walks east into the east wall until it stops the player.
            My.keys.Add(Key.W);
            Stage.window.Tick(100);
            float against = player.position.X;
            Stage.window.Tick();
            // The X position must not change by more than 0.001 in one more tick, which confirms
            // the wall is holding the player.
            Assert.Equal(against, player.position.X, 3);

            // Fresh hit sounds, loaded by this throw, play only if this bullet hits.
            Bullet.sHits = null;
            My.buttons.Add(MouseButton.Left);
            // Two ticks let the bullet be thrown and then updated against the wall the player is
            // touching.
            Stage.window.Tick(2);

            Assert.Empty(client.bullets);
            Assert.Contains(Bullet.sHits, s => s.State == ALSourceState.Playing);
        }

        [Fact]
        public void EAddsOneEnemyAtThePlayerAndEnemiesWalkToThePlayer()
        {
            Start(true);
            Enemy first = client.enemies.Single();
            float distance = (first.position - player.position).Length;
            My.keys.Add(Key.E);
            // Holding E over two ticks adds only one enemy, placed at the player's position. The
            // file's enemy closes the distance by 0.5 over the same ticks.
            Stage.window.Tick(2);

            Assert.Equal(2, client.enemies.Count);
            Assert.Equal(player.position, client.enemies[1].position);
            Assert.Equal(distance - 0.5f, (first.position - player.position).Length, 3);

            // A second enemy on the same spot is pushed apart from the first.
            My.keys.Clear();
            // A tick with no keys ends the press, so the next E counts again.
            Stage.window.Tick();
            My.keys.Add(Key.E);
            Stage.window.Tick();
            // The enemy added on the spot is expected to end exactly 10 units from the one already
            // there.
            Assert.Equal(10, (client.enemies[2].position - client.enemies[1].position).Length, 3);
        }

        [Fact]
        public void AnEnemyBehindAWallStaysPut()
        {
            Start();
            // The inner wall from (100,100) to (150,100) stands between them.
            player.position = new Vector2(125, 130);
            Enemy enemy = new Enemy1(new Vector2(125, 70));
            client.enemies.Add(enemy);
            Stage.window.Tick(3);

            // Without a clear line to the player, three ticks leave the enemy exactly where it was
            // placed.
            Assert.Equal(new Vector2(125, 70), enemy.position);
        }

        [Fact]
        public void PlaysARandomSoundWhenTheDelayRunsOut()
        {
            Start();
            Stage.Set(player, "soundDelay", 0);
            Stage.window.Tick();

            Assert.Contains(Stage.Get<SoundEffect[]>(player, "randSounds"), s => s.State == ALSourceState.Playing);
            // After the sound plays, the delay is set again somewhere from 100 to 3999.
            Assert.InRange(Stage.Get<int>(player, "soundDelay"), 100, 3999);
        }

        [Fact]
        public void HurtToZeroRestartsTheStage()
        {
            Start();
            // The player is expected to start at 20 health: 19 damage keeps the stage, and the
            // final point replaces it with a new DoomClient.
            player.Hurt(19);
            Assert.Same(client, Program.game.currentClient);

            player.Hurt(1);
            Assert.NotSame(client, Program.game.currentClient);
            Assert.IsType<DoomClient>(Program.game.currentClient);
        }

        [Fact]
        public void SaveWritesWhatTheLevelReadsBack()
        {
            Start();
            // The fractions .5 and .25 are exact in binary, so the written and read values can be
            // compared with plain equality.
            client.level.walls[4].p1 = new Vector2(100.5f, 100.25f);
            string file = Path.GetTempFileName();
            Level read = null;
            Stage.WithCommaDecimals(() =>
            {
                client.level.Save(file);
                read = new Level(file);
            });
            // The file is removed before the asserts run, so a failing comparison does not leave
            // it behind.
            File.Delete(file);

            Assert.Equal(client.level.walls.Select(w => w.p1), read.walls.Select(w => w.p1));
            Assert.Equal(client.level.walls.Select(w => w.p2), read.walls.Select(w => w.p2));
        }
    }
}
