/*
 * Piercing server-side projectile that damages each non-player entity it touches once, scaled by
 * Power. It keeps flying until it passes range or reaches a terrain cell, and then it is destroyed
 * without spawning anything.
 */
using Entities;
using UnityEngine;
using Unity.Netcode;
using System.Collections.Generic;
using UnityEngine.Tilemaps;
using Fighting.Spells;

namespace Fighting
{
    public class ProjectileAoe : NetworkBehaviour, ISpellPrefab
    {
        /// <summary>
        /// This list lasts for the whole flight, so an entity that leaves the trigger and enters
        /// again is still hit only once.
        /// </summary>
        private List<Entity> _alreadyHit;
        [SerializeField] public float speed;
        [SerializeField] protected float range;
        [SerializeField] protected float baseAttackDamage;

        private Tilemap _tilemap;
        private Vector2 _startPosition;

        public float Power { get; set; }
        public Element SpellElement { get; set; }

        private void Awake()
        {
            _alreadyHit = new List<Entity>();
            _startPosition = transform.position;
            _tilemap = GameObject.Find("Terrain").GetComponent<Tilemap>();
        }

        private void FixedUpdate()
        {
            if (!IsServer)
                return;

            TestRange();
            TestWall();
        }

        private void TestRange()
        {
            if (Vector2.Distance(_startPosition, transform.position) > range)
            {
                Explosion();
            }
        }

        private void TestWall()
        {
            Vector3Int currentPosition = _tilemap.LocalToCell(transform.position);
            Vector3Int behindPosition = _tilemap.LocalToCell(transform.position);
            behindPosition.z -= 1;
            if (_tilemap.HasTile(currentPosition) || _tilemap.HasTile(behindPosition))
            {
                Explosion();
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!IsServer)
                return;

            if (other.TryGetComponent(out Entity entity))
            {
                // Players are never damaged or healed by this projectile, whatever their team.
                if (entity is Player)
                    return;

                if (_alreadyHit.Contains(entity)) return;
                // Damage grows by Power percent. For example, base 12 at Power 50 gives 12 + 12 *
                // 50 / 100 = 18.
                entity.TakeDamage(baseAttackDamage + baseAttackDamage * Power / 100, SpellElement);
                _alreadyHit.Add(entity);
            }
        }

        private void Explosion()
        {
            Destroy(gameObject);
        }
    }
}
