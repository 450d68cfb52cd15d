// Stand-in for the Unity engine's audio: clips, mixer groups and an AudioSource whose PlayOneShot is
// recorded and shown on standard output instead of being heard.
using System;
using System.Globalization;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public sealed class AudioSource : Behaviour
    {
        public float volume = 1f, pitch = 1f, spatialBlend, dopplerLevel = 1f, reverbZoneMix = 1f;
        public bool playOnAwake = true, loop;
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public void PlayOneShot(AudioClip clip)
        {
            if (!clip) return;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "sound: {0} (volume {1:F2})", clip.name, volume));
        }
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixerGroup : Object { }
}
