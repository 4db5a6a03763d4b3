using OpenTK.Audio.OpenAL;

namespace solleRen
{
    /// <summary>
    /// An AL buffer of samples and the one source that plays it.
    /// </summary>
    class SoundEffect
    {
        public int BufferId { get; private set; }
        public int SourceId { get; private set; }

        public ALSourceState State { get { return AL.GetSourceState(SourceId); } }

        public SoundEffect(int bufferId, int sourceId)
        {
            BufferId = bufferId;
            SourceId = sourceId;
        }
    }
}
