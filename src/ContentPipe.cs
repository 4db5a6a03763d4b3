/*
 * Loads a PCM WAV file from the Content folder into an OpenAL buffer and gives it a source of its
 * own. It reads the RIFF header, walks the chunks and remembers the format fields from "fmt ".
 * When it reaches "data", it uploads the samples and returns both handles wrapped in a
 * SoundEffect.
 */
using System.IO;
using OpenTK.Audio.OpenAL;

namespace solleRen
{
    class ContentPipe
    {
        /// <summary>
        /// Reads a PCM WAV under Content/ into a new buffer with a source of its own.
        /// </summary>
        public static SoundEffect LoadSoundEffect(string path)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead("Content/" + path)))
            {
                // Skips "RIFF", the file size and "WAVE", then walks the chunks up to "data".
                reader.ReadBytes(12);
                // These stay 0 if "data" comes before any "fmt " chunk; a channel count of 0 then
                // selects a stereo format.
                int channels = 0, rate = 0, bits = 0;
                while (true)
                {
                    // If the stream ends before a "data" chunk, ReadChars returns fewer characters
                    // and ReadInt32 throws EndOfStreamException, so a file without samples fails
                    // here.
                    string chunk = new string(reader.ReadChars(4));
                    int size = reader.ReadInt32();
                    if (chunk == "data")
                    {
                        // ReadBytes returns fewer bytes on a truncated file, which is why
                        // samples.Length rather than size is passed to BufferData.
                        byte[] samples = reader.ReadBytes(size);
                        // A count of 1 means mono and anything else stereo; 8 bits means 8-bit and
                        // any other depth 16-bit. For example, 2 channels at 16 bits gives
                        // Stereo16.
                        ALFormat format = channels == 1
                            ? (bits == 8 ? ALFormat.Mono8 : ALFormat.Mono16)
                            : (bits == 8 ? ALFormat.Stereo8 : ALFormat.Stereo16);

                        // The buffer is filled before it is attached, so the source never refers
                        // to an empty buffer.
                        int buffer = AL.GenBuffer();
                        AL.BufferData(buffer, format, samples, samples.Length, rate);
                        int source = AL.GenSource();
                        AL.Source(source, ALSourcei.Buffer, buffer);
                        return new SoundEffect(buffer, source);
                    }

                    // RIFF pads odd-sized chunks to an even length, so a 17-byte chunk consumes 18
                    // bytes and the next chunk ID is read from the right offset.
                    byte[] body = reader.ReadBytes(size + size % 2);
                    if (chunk == "fmt ")
                    {
                        // In the fmt body the channel count is at offset 2, the sample rate at 4
                        // and the bits per sample at 14.
                        channels = System.BitConverter.ToInt16(body, 2);
                        rate = System.BitConverter.ToInt32(body, 4);
                        bits = System.BitConverter.ToInt16(body, 14);
                    }
                }
            }
        }
    }
}
