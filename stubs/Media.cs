// Stand-in for the Unity engine: Animator (parameters only, with the names given to StringToHash),
// AudioClip, AudioSource (timed by Time.time) and SpriteRenderer. Not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();

        internal IEnumerable<string> NamesOn => _bools.Where(p => p.Value).Select(p => Names[p.Key]);

        public static int StringToHash(string name)
        {
            int id = name.GetHashCode();
            Names[id] = name;
            return id;
        }

        public void SetBool(int id, bool value) => _bools[id] = value;

        /// <summary>
        /// The trigger stays true until SetBool clears it, while Unity resets a trigger once a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(int id) => _bools[id] = true;

        public bool GetBool(int id) => _bools.TryGetValue(id, out bool value) && value;

        public bool GetBool(string name) => GetBool(StringToHash(name));
    }

    public class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying => _playing && clip != null && Time.time < _startTime + clip.length;

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
        }

        public void Stop() => _playing = false;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
