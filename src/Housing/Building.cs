/*
 * Interaction for a building based on how close the player is. Each frame it measures the x/y
 * distance to the object tagged Player. Entering range shows the E prompt and sets the Loading
 * animator flag, and leaving range hides the canvas and the prompt. Pressing the interact key
 * while in range toggles the canvas and raises onOpen.
 */
using System;
using UI;
using UnityEngine;
using UnityEngine.Events;
using Items;

namespace Housing {
    public class Building : MonoBehaviour
    {
        public Canvas canvas;
        /// <summary>
        /// Found once in Start, so the first object tagged Player is the one tracked from then on.
        /// </summary>
        GameObject _player = null;
        [SerializeField] private Animator animator;
        private static readonly int Loading = Animator.StringToHash("Loading");
        private bool _hasAnimator;
        [SerializeField] private int distance = 2;
        private bool _active = false;

        public delegate void OnOpen();
        public event OnOpen onOpen;

        private void Start()
        {
            canvas.enabled = false;
            _player = GameObject.FindWithTag("Player");
            _hasAnimator = animator != null;
        }

        private void Update()
        {
            // This runs before the distance check, so on the frame the player walks out the canvas
            // can still toggle before it is closed.
            if (_active && Input.GetKeyDown(CustomInputManager.interactKey))
            {
                canvas.enabled = !canvas.enabled;
                if (canvas.enabled) Tools.HideKey("E");
                else Tools.DisplayKey("E", gameObject.name, true);
                onOpen?.Invoke();
            }
            var playerTransform = _player.transform;
            var playerPosition = playerTransform.position;
            var position = transform.position;
            // Only x and y are compared. With distance 2, a player at offset (1.5, 1.5) is about
            // 2.12 away and counts as out of range.
            if (Math.Sqrt(Math.Pow(playerPosition.x - position.x, 2) +
                          Math.Pow(playerPosition.y - position.y, 2)) < distance)
            {
                // _active makes entering and leaving fire once per transition, so the prompt and
                // animator are updated once rather than every frame.
                if (_active) return;
                _active = true;
                Tools.DisplayKey("E", gameObject.name, true);
                if (_hasAnimator) animator.SetBool(Loading, _active);
            }
            else
            {
                if (!_active) return;
                canvas.enabled = false;
                _active = false;
                Tools.HideKey("E");
                if (_hasAnimator) animator.SetBool(Loading, _active);
            }
        }
    }
}
