/*
 * Makes an object interactable when the player is near. Each frame it measures the flat distance
 * to the Player-tagged object found at Start. On entering range it shows the E prompt and sets the
 * Loading animator flag, and on leaving it undoes both. In range, the interact key toggles the
 * open state, hides or reshows the prompt, and raises onOpen.
 */
using System;
using Unity.Netcode;
using UnityEngine;

namespace Multiplayer
{
    public class MultiBuilding : NetworkBehaviour
    {
        private GameObject _player;
        [SerializeField]
        private int distance = 2;

        [SerializeField]
        private Animator animator;
        private bool _hasAnimator;
        private bool _enabled;
        private bool _active;

        private static readonly int Loading = Animator.StringToHash("Loading");

        public delegate void OnOpen();

        public event OnOpen onOpen;

        void Start()
        {
            // Looked up once, so only the first object tagged Player at start is tracked.
            _player = GameObject.FindWithTag("Player");
            _hasAnimator = animator != null;
        }

        void Update()
        {
            if (_active && Input.GetKeyDown(UI.CustomInputManager.interactKey)) {
                _enabled = !_enabled;
                if (_enabled)
                    Tools.HideKey("E");
                else
                    Tools.DisplayKey("E", gameObject.name, true);

                // Raised on every toggle, both opening and closing.
                onOpen?.Invoke();
            }

            var playerPos = _player.transform.position;
            var thisPos = transform.position;

            if (Math.Sqrt(Math.Pow(playerPos.x - thisPos.x, 2) + Math.Pow(playerPos.y - thisPos.y, 2)) < distance) {
                if (_active) return;

                _active = true;

                Tools.DisplayKey("E", gameObject.name, true);

                if (_hasAnimator)
                    animator.SetBool(Loading, _active);
            }
            else {
                if (!_active) return;

                _active = false;

                Tools.HideKey("E");

                if (_hasAnimator)
                    animator.SetBool(Loading, _active);
            }
        }
    }
}
