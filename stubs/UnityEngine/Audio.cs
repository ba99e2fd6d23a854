// Stand-in for the Unity engine (UnityEngine): audio clips and sources. They keep their settings and play no
// sound; a source counts as playing from Play until Pause or Stop.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public bool isReadyToPlay { get { return true; } }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float panLevel { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
