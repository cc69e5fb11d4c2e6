// Stand-in for Unity: what renders or plays is plain data here (sprites, cameras, animators, audio,
// particles), kept so the game and its host can read back what it would show or play.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>Stand-in call: a blank sprite of a given size (the art isn't here).</summary>
        public static Sprite Create(string name, Rect rect) => new Sprite { name = name, rect = rect };
    }

    public class Renderer : Behaviour
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    /// <summary>Remembers the triggers the game sets; no clips play.</summary>
    public class Animator : Behaviour
    {
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);

        /// <summary>Stand-in call: whether a trigger is set and not reset since.</summary>
        public bool IsTriggerSet(string name) => triggers.Contains(name);
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool playOnAwake = true;
        public bool loop;

        public bool isPlaying { get; private set; }

        /// <summary>Stand-in record: the clip and volume of the last sound started here.</summary>
        public AudioClip lastPlayedClip { get; private set; }
        public float lastPlayedVolume { get; private set; }

        public void Play()
        {
            isPlaying = true;
            lastPlayedClip = clip;
            lastPlayedVolume = volume;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            lastPlayedClip = oneShot;
            lastPlayedVolume = volume * volumeScale;
        }

        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; } = true;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class CanvasRenderer : Component { }
}
