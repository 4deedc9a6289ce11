/*
 * Moves the owning client's object directly. Update samples the raw horizontal and vertical axes,
 * and FixedUpdate normalizes them so diagonals are not faster, then shifts the position by speed
 * units per second.
 */
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

namespace Multiplayer
{
    public class DumbPlayer : NetworkBehaviour
    {
        [SerializeField]
        public float speed = 10f;
        public Rigidbody2D rb;
        private float _horizontal;
        private float _vertical;
        public NetworkRigidbody2D netRb;

        void Start()
        {
            rb = GetComponent<Rigidbody2D>();
            netRb = GetComponent<NetworkRigidbody2D>();
        }

        private void Update()
        {
            if (!IsOwner)
                return;

            _horizontal = Input.GetAxisRaw("Horizontal");
            _vertical = Input.GetAxisRaw("Vertical");
        }

        void Move(Vector3 movement) {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so this is one physics
            // step of movement.
            netRb.transform.position = transform.position + movement * (Time.deltaTime * speed);
        }

        public void FixedUpdate() {
            if (!IsOwner)
                return;

            var movement = new Vector3(_horizontal, _vertical, 0).normalized;

            Move(movement);
        }
    }
}
