using System;
using OpenTK.Audio.OpenAL;

namespace solleRen
{
    /// <summary>
    /// One song at a time; a song that fades in rises to full volume over fadeLength updates.
    /// </summary>
    class MusicHandler
    {
        static SoundEffect song;
        static float fade;
        static float fadeStep;

        public static void PlaySong(string filename, bool loop, bool fadeIn, int fadeLength)
        {
            if (song != null)
            {
                AL.SourceStop(song.SourceId);
                AL.DeleteSource(song.SourceId);
                AL.DeleteBuffer(song.BufferId);
            }

            song = ContentPipe.LoadSoundEffect(filename);
            AL.Source(song.SourceId, ALSourceb.Looping, loop);
            fade = fadeIn ? 0 : 1;
            fadeStep = 1f / fadeLength;
            AudioHandler.PlaySoundEffect(song, fade);
        }

        /// <summary>
        /// Steps the fade and keeps the song's gain at the global volume.
        /// </summary>
        public static void Update()
        {
            if (song == null)
                return;

            fade = Math.Min(1, fade + fadeStep);
            AL.Source(song.SourceId, ALSourcef.Gain, AudioHandler.volume * fade);
        }
    }
}
