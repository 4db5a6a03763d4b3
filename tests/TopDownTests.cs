/*
 * Tests the top-down stage end to end. Each test builds a fresh client with Start, adds enemies or
 * bullets directly or through input, and runs ticks on the shared window. It checks loading,
 * movement, camera clamping and easing, bullets, enemy waking and volleys, damage, the restart at
 * zero health, the doorway to the Doom stage, and saving and reading levels back. Private members
 * are reached by name through Stage.Get.
 */
using System.IO;
using System.Linq;
using OpenTK;
using OpenTK.Audio.OpenAL;
using OpenTK.Input;
using solleRen.TopDown;
using Xunit;

namespace solleRen.Tests
{
    public class TopDownTests
    {
        /// <summary>
        /// Both fields are set only by Start, which every test calls first.
        /// </summary>
        TopDownClient client;
        Player player;

        /// <summary>
        /// A fresh top-down stage; the file's enemies are dropped unless asked for, and the
        /// camera is left to settle on the player.
        /// </summary>
        void Start(bool keepEnemies = false)
        {
            client = Stage.Start<TopDownClient>(ClientType.TopDown);
            player = Stage.Get<Player>(client, "player");
            if (!keepEnemies)
            {
                client.enemies.Clear();
                // The 200 settling ticks run only when enemies are cleared, so with Start(true)
                // the camera may not have reached the player yet.
                Stage.window.Tick(200);
            }
        }

        /// <summary>
        /// The new enemy is given the client and added to its list, so it takes part in the
        /// following ticks.
        /// </summary>
        Menemy1 AddEnemy(Vector2 position)
        {
            Menemy1 enemy = new Menemy1(client, position);
            client.enemies.Add(enemy);
            return enemy;
        }

        [Fact]
        public void StartsFromTheContentFiles()
        {
            Start(true);

            Assert.IsType<TopDownClient>(Stage.first);
            Assert.Equal(new Vector2(240, 260), client.level.background.Size);
            Assert.Equal(8, client.level.walls.Count);
            Assert.Equal(new Vector2(469, 1137), player.position);
            // Enemies are created from the level's enemy positions, in the same order.
            Assert.Equal(client.level.ePositions, client.enemies.Select(e => e.position));
            Assert.Equal(3, client.enemies.Count);

            SoundEffect song = Stage.Get<SoundEffect>(typeof(MusicHandler), "song");
            bool looping;
            // The song must both loop and be playing.
            AL.GetSource(song.SourceId, ALSourceb.Looping, out looping);
            Assert.True(looping);
            Assert.Equal(ALSourceState.Playing, song.State);
        }

        [Fact]
        public void WalksWithTheKeysFacingTheLastOne()
        {
            Start();
            My.keys.Add(Key.W);
            My.keys.Add(Key.A);
            Stage.window.Tick();

            // W and A held together move 2 units on each axis in one tick, from (469,1137) to
            // (467,1135). A was added last, so the player faces left.
            Stage.AssertNear(new Vector2(467, 1135), player.position);
            Assert.Equal(Direction.Left, player.faceDir);
            Assert.Equal(ALSourceState.Playing, Stage.Get<SoundEffect>(player, "sRun").State);
        }

        [Fact]
        public void SlidesAlongAWallItWalksInto()
        {
            Start();
            // Below the wall from (123,1057) to (400,1057), walking up and right into it.
            player.position = new Vector2(200, 1070);
            My.keys.Add(Key.W);
            My.keys.Add(Key.D);
            Stage.window.Tick(10);

            Assert.True(player.position.Y >= 1057 + player.radius);
            // Blocked on Y, the player still moves right, past x 210 from 200.
            Assert.True(player.position.X > 210);
        }

        [Fact]
        public void CameraEasesAfterThePlayerInsideTheLevel()
        {
            Start();
            // The player's y of 1137 is too near the bottom, so the camera stops at 1300 - 300.
            AssertViewAt(69, 700);

            player.position.X += 100;
            Stage.window.Tick();
            // The new centred x is 169; the camera moves one tenth of the 100-unit gap per tick,
            // from 69 to 79.
            AssertViewAt(79, 700);

            player.position = new Vector2(1180, 20);
            Stage.window.Tick(300);
            // After 300 ticks toward the top-right corner, the view stops at x 400, where its
            // right edge reaches 1200, and at y 0.
            AssertViewAt(400, 0);
        }

        /// <summary>
        /// The size is checked as well, so a view that scales instead of moving also fails.
        /// </summary>
        void AssertViewAt(float x, float y)
        {
            Assert.Equal(x, client.view.ViewPort.X, 3);
            Assert.Equal(y, client.view.ViewPort.Y, 3);
            Assert.Equal(800, client.view.ViewPort.Width, 3);
            Assert.Equal(600, client.view.ViewPort.Height, 3);
        }

        [Fact]
        public void ALeftClickThrowsAChipThatHurtsAnEnemy()
        {
            Start();
            Menemy1 enemy = AddEnemy(player.position + new Vector2(30, 0));
            // PointAt places the cursor over the enemy's world position, so the throw aims
            // straight along +X.
            Stage.PointAt(client.view, enemy.position);
            My.buttons.Add(MouseButton.Left);
            Stage.window.Tick();

            Chip chip = client.bullets.OfType<Chip>().Single();
            Stage.AssertNear(Vector2.UnitX * 6, chip.velocity);

            // At 6 units per tick the chip reaches the enemy 30 units away within 10 ticks. It is
            // removed, and the enemy is left with health 2.
            Stage.window.Tick(10);
            Assert.Empty(client.bullets.OfType<Chip>());
            Assert.Equal(2, enemy.health);
        }

        [Fact]
        public void AChipDiesOnAWallWithAChipSound()
        {
            Start();
            // The chip starts 12 units above the wall at y 1057 and is aimed at it; one update
            // must kill it.
            Chip chip = new Chip(new Vector2(300, 1045), MathHelper.PiOver2, 6);
            chip.Update(client.level);

            Assert.False(chip.alive);
            var sounds = Stage.Get<System.Collections.Generic.Dictionary<string, SoundEffect>>(typeof(AudioHandler), "loadedSEs");
            // Sounds are cached by path, so any sound whose key starts with "SoundEffects/chip"
            // playing counts as the chip sound.
            Assert.Contains(sounds.Where(s => s.Key.StartsWith("SoundEffects/chip")), s => s.Value.State == ALSourceState.Playing);
        }

        [Fact]
        public void ARightClickAddsAnEnemyAtTheMouse()
        {
            Start();
            Vector2 target = player.position + new Vector2(-150, -50);
            Stage.PointAt(client.view, target);
            My.buttons.Add(MouseButton.Right);
            Stage.window.Tick();

            // The enemy must appear at the world point under the cursor, which depends on the
            // view's offset.
            Stage.AssertNear(target, client.enemies.Single().position);
        }

        [Fact]
        public void AnEnemyInSightFiresAxisAndDiagonalVolleys()
        {
            Start();
            Menemy1 enemy = AddEnemy(player.position + new Vector2(100, -40));
            Stage.window.Tick();

            Assert.True(enemy.activated);
            // On its first tick in sight, the enemy fires four Money bullets. Each has a velocity
            // product of ±2, as when both components are √2 in size, a diagonal shot at speed 2.
            Assert.Equal(4, client.bullets.OfType<Money>().Count());
            Assert.All(client.bullets, b => Assert.Equal(2, System.Math.Abs(b.velocity.X * b.velocity.Y), 3));

            Stage.window.Tick(30);
            // Thirty more ticks bring no new volley. On the next tick four more bullets follow,
            // and their velocity products of 0 show they move along the axes.
            Assert.Equal(4, client.bullets.Count);
            Stage.window.Tick();
            Assert.Equal(8, client.bullets.Count);
            Assert.All(client.bullets.Skip(4), b => Assert.Equal(0, b.velocity.X * b.velocity.Y, 3));
        }

        [Fact]
        public void AnEnemyWakesOnlyInsideTheViewWithAClearLine()
        {
            Start();
            player.position = new Vector2(300, 1137);
            // Beyond the wall from (123,1057) to (400,1057), and outside the view to the right.
            Menemy1 behindWall = AddEnemy(new Vector2(300, 1000));
            Menemy1 outOfView = AddEnemy(new Vector2(1000, 1137));
            Stage.window.Tick();
            Assert.False(behindWall.activated);
            Assert.False(outOfView.activated);

            behindWall.position = new Vector2(300, 1080);
            Stage.window.Tick();
            // Once it is moved into view with nothing between them, one tick wakes the enemy.
            Assert.True(behindWall.activated);

            // Half a unit a step toward the wall, 0.4 from touching it: it stops short of it.
            behindWall.position = new Vector2(300, 1057 + behindWall.radius + 0.4f);
            behindWall.velocity = new Vector2(0, -0.5f);
            // MoveWithVelocity is called directly against the level's walls, so only the wall
            // check is tested here.
            behindWall.MoveWithVelocity(client.level.walls);
            Assert.True(behindWall.position.Y > 1057 + behindWall.radius);
        }

        [Fact]
        public void MoneyHurtsOnlyThePlayerAndChipsOnlyEnemies()
        {
            Start();
            Menemy1 enemy = AddEnemy(new Vector2(700, 900));
            client.bullets.Add(new Money(enemy.position, 0, 0));
            client.bullets.Add(new Chip(player.position, 0, 0));
            // Each bullet has speed 0 and sits on someone of its own side, so after a tick both
            // healths must be unchanged.
            Stage.window.Tick();
            Assert.Equal(3, enemy.health);
            Assert.Equal(20, player.health);

            client.bullets.Clear();
            client.bullets.Add(new Chip(enemy.position, 0, 0));
            client.bullets.Add(new Money(player.position, 0, 0));
            // With the bullets swapped onto the opposite sides, each target loses exactly one
            // point.
            Stage.window.Tick();
            Assert.Equal(2, enemy.health);
            Assert.Equal(19, player.health);
        }

        [Fact]
        public void OverlappingEnemiesArePushedApart()
        {
            Start();
            Menemy1 a = AddEnemy(new Vector2(700, 900));
            Menemy1 b = AddEnemy(new Vector2(705, 900));
            Stage.window.Tick();

            // The two enemies start 5 units apart; one tick must push them until their centres are
            // exactly their two radii apart.
            Assert.Equal(a.radius + b.radius, (b.position - a.position).Length, 3);
        }

        [Fact]
        public void TheTwentiethHitRestartsTheStage()
        {
            Start();
            // Each motionless Money bullet on the player costs one of the 20 health per tick, so
            // 19 hits keep the stage.
            for (int i = 0; i < 19; i++)
            {
                client.bullets.Add(new Money(player.position, 0, 0));
                Stage.window.Tick();
            }
            Assert.Same(client, Program.game.currentClient);

            client.bullets.Add(new Money(player.position, 0, 0));
            Stage.window.Tick();
            // The twentieth hit replaces the stage with a new TopDownClient.
            Assert.NotSame(client, Program.game.currentClient);
            Assert.IsType<TopDownClient>(Program.game.currentClient);
        }

        [Fact]
        public void TheDoorwayLeadsToTheDoomStageAndItsMusic()
        {
            Start();
            SoundEffect song = Stage.Get<SoundEffect>(typeof(MusicHandler), "song");
            player.position = new Vector2(83, 1070);
            My.keys.Add(Key.W);
            // Walking up from (83,1070), the player is still on the top-down stage after two
            // ticks, and the third tick switches stages.
            Stage.window.Tick(2);
            Assert.Same(client, Program.game.currentClient);

            Stage.window.Tick();
            Assert.IsType<solleRen.Doom.DoomClient>(Program.game.currentClient);
            SoundEffect doomSong = Stage.Get<SoundEffect>(typeof(MusicHandler), "song");
            // The stage change must also replace the song and start the new one playing.
            Assert.NotSame(song, doomSong);
            Assert.Equal(ALSourceState.Playing, doomSong.State);
        }

        [Fact]
        public void SaveWritesWhatTheLevelReadsBack()
        {
            Start(true);
            // 555.5 is exact in binary, so the read-back position compares equal.
            client.enemies[0].position = new Vector2(555.5f, 666);
            string file = Path.GetTempFileName();
            Level read = null;
            Stage.WithCommaDecimals(() =>
            {
                client.level.Save(client, file);
                // The background image path is passed separately, so the file holds only walls and
                // enemies.
                read = new Level(file, "Sprites/Backgrounds/level.png");
            });
            File.Delete(file);

            Assert.Equal(client.level.walls.Select(w => w.p1), read.walls.Select(w => w.p1));
            Assert.Equal(client.level.walls.Select(w => w.p2), read.walls.Select(w => w.p2));
            Assert.Equal(client.enemies.Select(e => e.position), read.ePositions);
        }

        [Fact]
        public void LevelSkipsBlankLinesAndAnUnpairedPoint()
        {
            string file = Path.GetTempFileName();
            // The blank line is skipped. "E5,6" is an enemy and does not break the pairing of
            // "1,2" with "3,4". The leftover "7,8" has no partner and is dropped.
            File.WriteAllLines(file, new[] { "1,2", "", "E5,6", "3,4", "7,8" });
            Level level = new Level(file, "Sprites/Backgrounds/level.png");
            File.Delete(file);

            Assert.Equal(new Vector2(1, 2), level.walls.Single().p1);
            Assert.Equal(new Vector2(3, 4), level.walls.Single().p2);
            Assert.Equal(new Vector2(5, 6), level.ePositions.Single());
        }
    }
}
