/*
 * Server-side projectile that explodes into a hitEffect zone in three cases: it travels farther
 * than range from its spawn point, it enters a terrain cell, or it touches an eligible entity.
 * FixedUpdate only runs the range and wall checks and does not move it. The zone gets the
 * projectile's Power and SpellElement before it is spawned on the network.
 */
using Entities;
using UnityEngine;
using UnityEngine.Tilemaps;
using Unity.Netcode;
using Fighting.Spells;

namespace Fighting
{
    public class Projectile : NetworkBehaviour, ISpellPrefab
    {
        private bool _alreadyHit;
        [SerializeField] public float speed;
        [SerializeField] protected float range;
        [SerializeField] protected GameObject hitEffect;
        [SerializeField] protected bool canHeal;

        private Tilemap _tilemap;
        private Vector2 _startPosition;

        public float Power { get; set; }
        public Element SpellElement { get; set; }

        private void Awake()
        {
            // The start point is taken in Awake, so the object must already be at its launch
            // position when it is instantiated.
            _startPosition = transform.position;
            _tilemap = GameObject.Find("Terrain").GetComponent<Tilemap>();

            _alreadyHit = false;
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
            // The cell one z layer below is checked too, so tiles on the layer beneath also count
            // as walls.
            Vector3Int behindPosition = currentPosition - new Vector3Int(0, 0, 1);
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
                if (entity is Player)
                {
                    // A player sets it off only when canHeal is on, and even then the entity that
                    // is the local player on this server is ignored.
                    if (entity.IsLocalPlayer || !canHeal)
                        return;
                }

                Explosion();
            }
        }

        private void Explosion()
        {
            // Guards against range, wall and triggers in the same step spawning several zones.
            if (_alreadyHit) return;

            _alreadyHit = true;

            Destroy(gameObject);
            GameObject obj = Instantiate(hitEffect, transform.position, Quaternion.identity);
            Zone zone = obj.GetComponent<Zone>();
            zone.Power = Power;
            zone.SpellElement = SpellElement;
            obj.GetComponent<NetworkObject>().Spawn();
        }
    }
}
