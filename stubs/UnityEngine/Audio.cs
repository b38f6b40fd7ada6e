// Stand-in for Unity's audio: AudioSource plays nothing and reports each sound through Debug.Log,
// so a run shows what the player would hear. AudioClip is a named, blank clip.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Report("plays", clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            Report("plays once", clip);
        }

        public void Stop()
        {
            isPlaying = false;
            Report("stops", clip);
        }

        public void Pause()
        {
            isPlaying = false;
            Report("pauses", clip);
        }

        void Report(string what, AudioClip sound)
        {
            Debug.Log("[sound] " + name + " " + what + " " + (sound == null ? "nothing" : sound.name) + (loop ? " (loop)" : ""));
        }
    }
}
