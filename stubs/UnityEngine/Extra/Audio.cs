// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// Audio plays nothing: an AudioSource records the clips it was asked to play.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Made by the asset loaders (an audio file gives a clip with its name only).
        internal AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        PerObject<List<AudioClip>> m_Played;

        // Every clip given to PlayOneShot, in order, for tests.
        public List<AudioClip> PlayedClips => m_Played.Get(this, () => new List<AudioClip>());

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            PlayedClips.Add(clip);
        }
    }

    public class ParticleSystem : Component
    {
    }

    // The type some of the code's delegates return; nothing reads it.
    public class Event
    {
    }
}
