// Stand-in for the Unity engine's audio: clips keep their name, sources remember what they play.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public static AudioClip Create(string name) => new() { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public bool isPlaying { get; private set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop() => isPlaying = false;
    }
}
