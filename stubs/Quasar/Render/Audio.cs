// Stand-in for the engine's sounds and music: volumes and settings are kept as values, nothing is played.
using Microsoft.Xna.Framework.Audio;

namespace Quasar
{
    /// <summary>A sound the game can start and stop; the global sound and music volumes live here too.</summary>
    public partial class Audio
    {
        /// <summary>Volume of all sound effects, 0 to 1.</summary>
        public static float SoundVolume { get; set; } = 1f;

        /// <summary>Volume of the music, 0 to 1.</summary>
        public static float MusicVolume { get; set; } = 1f;

        public float Volume { get; set; } = 1f;
        public float Pan { get; set; }
        public float Speed { get; set; } = 1f;

        public void Start() { }

        public void Stop() { }

        public void Dispose() { }
    }
}

namespace Quasar.Audios
{
    /// <summary>One sound effect.</summary>
    public partial class SimpleAudio
    {
        public SimpleAudio(SoundEffect sound) { }

        public bool Loop { get; set; }
    }

    /// <summary>A sound effect that can play several times at once.</summary>
    public partial class PooledAudio
    {
        public PooledAudio(SoundEffect sound, int poolSize) { }
    }

    /// <summary>A group of sound effects of which one is picked each time it starts.</summary>
    public partial class GroupedAudio
    {
        public void AddAudio(SoundEffect sound) { }
    }

    /// <summary>The sound effects by name; no sound files exist here, so each name gives null.</summary>
    public static partial class SoundEffectManager
    {
        public static readonly AssetTable<SoundEffect> SoundEffects = new AssetTable<SoundEffect>(name => null);
    }
}

namespace Quasar.GameUtils.Audio
{
    /// <summary>The music player: keeps its volume, plays nothing.</summary>
    public partial class XACTJukebox
    {
        public static readonly XACTJukebox Instance = new XACTJukebox();

        public float Volume { get; set; } = 1f;

        public void StartSonglist(string name) { }

        public void Stop() { }

        public void UpdateVolume() { }
    }
}
