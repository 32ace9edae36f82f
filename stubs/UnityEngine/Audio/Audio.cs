// Stands in for the engine's sound: clips and sources that play nothing, and mixer snapshots.
namespace UnityEngine
{
    public class AudioClip : Object { }

    // Play marks the source as playing until Stop.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        // The snapshot last transitioned to.
        internal static AudioMixerSnapshot current;

        public void TransitionTo(float timeToReach) => current = this;
    }
}
