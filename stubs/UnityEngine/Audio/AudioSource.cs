// Stand-in for Unity's UnityEngine.AudioSource: records clip, volume, play and stop; plays nothing.
// A played clip counts as playing until Stop (no clip ever ends here).
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;

        [NonSerialized] bool playing;

        public bool isPlaying { get { return playing; } }

        /// <summary>Host-facing: the last clip given to PlayOneShot, and how many one-shots were played.</summary>
        [NonSerialized] public AudioClip lastOneShot;
        [NonSerialized] public int oneShotCount;

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShot = clip;
            oneShotCount++;
        }
    }
}
