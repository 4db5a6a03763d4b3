/*
 * Plays sound effects through OpenAL, keeping one loaded SoundEffect per file name so repeated
 * requests reuse its buffer and source. Initialize must run first, since it creates the
 * AudioContext and the cache. Dispose deletes the sources and buffers of cached effects, then the
 * context.
 */
using OpenTK;
using OpenTK.Audio;
using OpenTK.Audio.OpenAL;
using System.Collections.Generic;
using System.Linq;

namespace solleRen
{
    class AudioHandler
    {
        public static AudioContext context;
        public static float volume = 1f;

        /// <summary>
        /// Keyed by the file name passed in, so a given path is loaded at most once through this
        /// class.
        /// </summary>
        static Dictionary<string, SoundEffect> loadedSEs;

        public static void Initialize()
        {
            context = new AudioContext();
            loadedSEs = new Dictionary<string, SoundEffect>();
        }
        public static void Preload(string filename)
        {
            if (!loadedSEs.ContainsKey(filename))
            {
                SoundEffect se = ContentPipe.LoadSoundEffect(filename);
                loadedSEs.Add(filename, se);
            }
        }

        /// <summary>
        /// The first call for a name loads and caches it; later calls reuse the cached effect at
        /// the default multiplier of 1.
        /// </summary>
        public static void PlaySoundEffect(string filename)
        {
            SoundEffect s;
            if (loadedSEs.ContainsKey(filename))
            {
                s = loadedSEs[filename];
            }
            else
            {
                s = ContentPipe.LoadSoundEffect(filename);
                loadedSEs.Add(filename, s);
            }
            PlaySoundEffect(s);
        }

        /// <summary>
        /// Gain is the global volume times the multiplier, e.g. volume 0.5 and multiplier 0.5 give
        /// gain 0.25.
        /// </summary>
        public static void PlaySoundEffect(SoundEffect effect, float volumeMult = 1f)
        {
                AL.Source(effect.SourceId, ALSourcef.Gain, volume * volumeMult);
                AL.SourcePlay(effect.SourceId);
        }

        public static void Dispose()
        {
            for(int i=0;i<loadedSEs.Count;i++)
            {
                AL.DeleteSource(loadedSEs.ElementAt(i).Value.SourceId);
                AL.DeleteBuffer(loadedSEs.ElementAt(i).Value.BufferId);
            }
            context.Dispose();

        }
    }
}
