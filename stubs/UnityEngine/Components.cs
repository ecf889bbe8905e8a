// Stand-in for Unity's BoxCollider2D, Collider, Renderer, Animator and AudioSource/AudioClip. There is no art or
// sound here: every Animator state is a blank clip of CLIP_LENGTH seconds that then reads as finished, and every
// audio clip is blank, CLIP_LENGTH long; each AudioSource.Play prints one line, which is what the speaker says.
using System;

namespace UnityEngine
{
    public class BoxCollider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        /// <summary>The old name of offset.</summary>
        public Vector2 center { get { return offset; } set { offset = value; } }

        /// <summary>The world box, flat at the object's z.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 c = transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0);
                return new Bounds(c, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0));
            }
        }
    }

    public class Collider : Component { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public struct AnimatorStateInfo
    {
        readonly string _name;
        public float normalizedTime { get; }
        internal AnimatorStateInfo(string name, float normalizedTime) { _name = name; this.normalizedTime = normalizedTime; }
        public bool IsName(string name) => _name == name;
    }

    public class Animator : Behaviour
    {
        public const float CLIP_LENGTH = 0.5f;

        public float speed = 1f;
        string _state;
        float _time;

        /// <summary>The state now playing (the stand-in's own, for the player's view).</summary>
        public string stateName => _state;

        public void Play(string stateName, int layer = -1)
        {
            _state = stateName;
            _time = 0;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo(_state, _time / CLIP_LENGTH);

        void Update()
        {
            if (_state != null) _time += Time.deltaTime * speed;
        }
    }

    public class AudioClip : Object
    {
        public const float CLIP_LENGTH = 2f;
        public float length => CLIP_LENGTH;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        bool _playing;
        float _startedAt;

        public bool isPlaying => _playing && (loop || Time.time - _startedAt < clip.length);

        public void Play()
        {
            _playing = true;
            _startedAt = Time.time;
            Console.WriteLine("[audio] " + clip.name + " volume " + volume.ToString("0.##") + (loop ? " loop" : "") + (mute ? " muted" : ""));
        }

        public void Stop() { _playing = false; }
    }
}
