/*
 * Plays CustomAnimation loops on the object's SpriteRenderer and shares direction, play state and
 * animation name over the network; frame and timer stay local to each copy. Animations are
 * registered by name with LoadAnimation and picked with SetAnimation or PlayAnimationOnce. Update
 * advances frames and returns to the saved animation after a one-shot ends.
 */
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace Movement
{
    public class CustomAnimator : NetworkBehaviour
    {
        [SerializeField]
        private bool isControlledByServer;

        /// <summary>
        /// Read once in Awake, when the network variables are created, so isControlledByServer must
        /// be set before then.
        /// </summary>
        private NetworkVariableWritePermission WritePermission =>
            isControlledByServer ? NetworkVariableWritePermission.Server : NetworkVariableWritePermission.Owner;

        private SpriteRenderer _spriteRenderer;

        private const NetworkVariableReadPermission Everyone = NetworkVariableReadPermission.Everyone;

        private NetworkVariable<int> _direction;
        private NetworkVariable<bool> _isPlaying;
        private NetworkVariable<FixedString64Bytes> _currentAnimationName;

        /// <summary>
        /// Name to go back to when a one-shot ends. While it is set, SetAnimation only replaces it
        /// and leaves the one-shot running.
        /// </summary>
        private string _playWhenDone;
        
        private int _frame;
        private float _time;

        private readonly Dictionary<string, CustomAnimation> _animations = new();

        private CustomAnimation CurrentAnimation => _animations[_currentAnimationName.Value.Value];

        private void Awake()
        {
            _direction = new NetworkVariable<int>(4, writePerm: WritePermission);
            _isPlaying = new NetworkVariable<bool>(true, writePerm: WritePermission);
            _currentAnimationName = new NetworkVariable<FixedString64Bytes>("", writePerm: WritePermission);
        }

        void Start()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// While playing, advances the frame every FrameDuration and shows it; after the last frame of a
        /// play-once animation, _playWhenDone plays again.
        /// </summary>
        private void Update()
        {
            // The name starts empty, so nothing is drawn until an animation is set. The check also
            // keeps CurrentAnimation from throwing on a name that was never loaded.
            if (!_isPlaying.Value || !_animations.ContainsKey(_currentAnimationName.Value.Value)) return;

            CustomAnimation animation = CurrentAnimation;

            _time += Time.deltaTime;
            // At most one frame advances per Update and the rest of _time is kept, so a long frame
            // delays frames rather than skipping them.
            if (_time >= animation.FrameDuration)
            {
                _time -= animation.FrameDuration;
                _frame++;
                if (_frame >= animation.NbFrames)
                {
                    _frame = 0;
                    if (_playWhenDone != null)
                    {
                        _currentAnimationName.Value = _playWhenDone;
                        _playWhenDone = null;
                        // Returning skips drawing this frame. The next Update draws the saved
                        // animation from frame 0, with the remaining _time carried over.
                        return;
                    }
                }
            }

            _spriteRenderer.sprite = animation.GetSprite(_direction.Value, _frame);
        }

        public void SetDirection(int direction)
        {
            _direction.Value = direction;
        }

        public void LoadAnimation(string animationName, string path, int nbDirections, float speed = 2f)
        {
            _animations[animationName] = new CustomAnimation(nbDirections, path, speed);
        }

        public void SetAnimation(string animationName) {
            if (!_animations.ContainsKey(animationName))
                throw new UnityEngine.UnityException($"The animation {animationName} does not exist");
                        
            if (_playWhenDone != null) {
                _playWhenDone = animationName;
                return;
            }

            _currentAnimationName.Value = animationName;
            _frame = 0;
        }

        public void PlayAnimationOnce(string animationName)
        {
            // If another one-shot is already running, its name is the one saved here.
            _playWhenDone = _currentAnimationName.Value.Value;
            _currentAnimationName.Value = animationName;
            _frame = 0;
            _isPlaying.Value = true;
        }

        public void Pause()
        {
            _isPlaying.Value = false;
            // Resetting the frame makes Resume start from the first frame; the last sprite stays
            // shown in the meantime.
            _frame = 0;
        }

        public void Resume()
        {
            _isPlaying.Value = true; 
        }
    }
}
