/*
 * Checks behaviour that applies across stages. Alt+F4 must raise the window's Closing event, each
 * stage type must build a client of the right class that survives a tick and a frame, and a loaded
 * WAV's OpenAL buffer must match the file's samples and rate.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using OpenTK.Audio.OpenAL;
using OpenTK.Input;
using Xunit;

namespace solleRen.Tests
{
    public class GameTests
    {
        [Fact]
        public void AltF4ClosesTheWindow()
        {
            Stage.Start<TopDown.TopDownClient>(ClientType.TopDown);
            bool closing = false;
            // Cancelling keeps the shared window open for the tests that follow, while the flag
            // records that closing was asked for.
            EventHandler<CancelEventArgs> keepOpen = (sender, e) => { closing = true; e.Cancel = true; };
            Stage.window.Closing += keepOpen;
            My.keys.Add(Key.AltLeft);
            My.keys.Add(Key.F4);
            Stage.window.Tick();
            // The event may arrive only once window events are processed, so this polls for up to
            // 100 rounds of 10 ms, about one second.
            for (int i = 0; i < 100 && !closing; i++)
            {
                Thread.Sleep(10);
                Stage.window.ProcessEvents();
            }
            // The handler is detached so that later closes are not cancelled.
            Stage.window.Closing -= keepOpen;

            Assert.True(closing);
        }

        [Theory]
        [InlineData(ClientType.SideScroll, typeof(SideScroll.SideScrollClient))]
        [InlineData(ClientType.Shooter, typeof(Shooter.ShooterClient))]
        [InlineData(ClientType.TowerRescue, typeof(TowerRescue.TowerRescueClient))]
        public void ChangeClientBuildsTheEmptyStages(ClientType type, Type expected)
        {
            Client client = Stage.Start<Client>(type);
            // One tick and one frame must run without throwing for these clients.
            Stage.window.Tick();
            Stage.window.Frame();

            Assert.IsType(expected, client);
            Assert.Same(client, Program.game.currentClient);
        }

        [Fact]
        public void ASoundEffectHoldsTheSamplesOfItsWav()
        {
            // Starting a stage first brings up the audio context that buffer creation needs.
            Stage.Start<Client>(ClientType.SideScroll);
            SoundEffect effect = ContentPipe.LoadSoundEffect("SoundEffects/run.wav");
            int size, frequency;
            AL.GetBuffer(effect.BufferId, ALGetBufferi.Size, out size);
            AL.GetBuffer(effect.BufferId, ALGetBufferi.Frequency, out frequency);

            // A plain PCM file: 44 bytes of header, then the samples.
            Assert.Equal(new FileInfo("Content/SoundEffects/run.wav").Length - 44, size);
            // The run sound is expected to be recorded at 22050 Hz.
            Assert.Equal(22050, frequency);
        }
    }
}
