// Stand-ins for the engine's Animator, AudioSource, Camera and Canvas components, and its assets
// (Sprite, AudioClip, ScriptableObject): blank placeholders that only keep what they are told.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The game's animation clips called scripts back. The start says which: a clip entered on a
    /// trigger (or, under the name "", on enable) sends its messages to the object at set times.
    /// </summary>
    public class Animator : Behaviour
    {
        public Dictionary<string, (float time, string message)[]> clips = new Dictionary<string, (float, string)[]>();
        public bool unscaledTime;
        internal Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal string lastTrigger;
        (float time, string message)[] playing;
        float elapsed;
        int next;

        internal override void ResetState()
        {
            base.ResetState();
            bools = new Dictionary<string, bool>();
            lastTrigger = null;
            playing = null;
        }

        public void SetTrigger(string name)
        {
            lastTrigger = name;
            Play(name);
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        internal override void OnEnabled()
        {
            Play("");
        }

        void Play(string clip)
        {
            if (clips.TryGetValue(clip, out var messages))
            {
                playing = messages;
                elapsed = 0;
                next = 0;
            }
        }

        internal void Step()
        {
            var clip = playing;
            if (clip == null)
            {
                return;
            }
            elapsed += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            while (playing == clip && next < clip.Length && clip[next].time <= elapsed + 1e-4f)
            {
                gameObject.SendMessage(clip[next++].message);
            }
            if (playing == clip && next >= clip.Length)
            {
                playing = null;
            }
        }
    }

    /// <summary>
    /// Plays nothing: it keeps what it was asked to play, so the screen print can show the music.
    /// </summary>
    public class AudioSource : Behaviour
    {
        internal int oneShots;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            oneShots++;
        }
    }

    public class Camera : Behaviour
    {
        public float aspect { get; set; }

        public static Camera main
        {
            get { return FindObjectOfType<Camera>(); }
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class ScriptableObject : Object
    {
    }
}
