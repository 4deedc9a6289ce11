/*
 * Each physics tick, on the server only, this checks range and tile collisions and may spin the
 * projectile. The trigger applies its damages value to a touched player. Clients skip all of this
 * logic, so only the server destroys it.
 */
using Entities;
using Movement;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Fighting {
    /// <summary>
    /// Server-driven enemy projectile. It damages only players and is removed on a player hit, on a
    /// wall or once it passes range.
    /// </summary>
    public class MonsterProjectile : NetworkBehaviour {
        [SerializeField] private float range;
        [SerializeField] private bool rotating;
        [SerializeField] private float rotationSpeed;
        private Tilemap _tilemap;
        public float damages;
        /// <summary>
        /// Set in Awake, before any movement, so range is measured from the spawn point.
        /// </summary>
        private Vector2 _startPosition;
        
        private void OnTriggerEnter2D(Collider2D other) {
            if (!IsServer) return;
            
            // Colliders with no Entity are ignored here, because walls are handled by TestWall.
            if (other.TryGetComponent<Entity>(out var entity)) {
                if (entity is not Player) {
                    return;
                }

                entity.TakeDamage(damages, Element.Neutral);
                Destroy(gameObject);
            }
        }

        private void Awake() {
            _startPosition = transform.position;
            _tilemap = GameObject.Find("Terrain").GetComponent<Tilemap>();
        }

        private void FixedUpdate() {
            if (!IsServer) return;
            
            TestRange();
            TestWall();
            if (rotating) {
                transform.Rotate(Vector3.forward, rotationSpeed * Time.deltaTime);
            }
        }

        private void TestRange() {
            // Distance comes from Pathfinding.IsometricDistance, not from Euclidean distance.
            if (Pathfinding.IsometricDistance(_startPosition, transform.position) > range) {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Removes the projectile when the Terrain tilemap has a tile in its current cell or in the
        /// cell one layer below it (z - 1).
        /// </summary>
        private void TestWall() {
            Vector3Int currentPosition = _tilemap.LocalToCell(transform.position);
            Vector3Int behindPosition = _tilemap.LocalToCell(transform.position);
            behindPosition.z -= 1;
            if (_tilemap.HasTile(currentPosition) || _tilemap.HasTile(behindPosition)) {
                Destroy(gameObject);
            }
        }
    }
}
