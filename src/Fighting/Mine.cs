/*
 * Server-side mine that arms itself activationTime seconds after it starts. Once armed, it checks
 * every frame for an entity inside a box the size of its scale, and the first eligible one sets it
 * off. It also explodes on its own after 30 seconds, armed or not. Exploding replaces the mine
 * with a spawned hitEffect zone that carries the mine's Power and SpellElement.
 */
using Entities;
using Fighting.Spells;
using Unity.Netcode;
using UnityEngine;

namespace Fighting
{
    public class Mine : NetworkBehaviour, ISpellPrefab
    {
        /// <summary>
        /// The overlap buffer is reused every frame; the query ignores any colliders beyond the
        /// twentieth.
        /// </summary>
        private readonly Collider2D[] _collider2Ds = new Collider2D[20];

        [SerializeField] protected GameObject hitEffect;
        [SerializeField] protected bool canHeal;
        [SerializeField] protected int activationTime;

        private bool _canExplode;

        public float Power { get; set; }
        public Element SpellElement { get; set; }

        public Player Player { get; set; }

        // Start is called before the first frame update
        private void Start()
        {
            if (!IsServer) return;

            _canExplode = false;

            Invoke(nameof(ActivateMine), activationTime);
            Invoke(nameof(Explosion), 30f);
        }

        private void ActivateMine()
        {
            if (!IsServer) return;

            _canExplode = true;
        }

        // Update is called once per frame
        private void Update()
        {
            if (!IsServer) return;

            if (!_canExplode) return;

            int amount = Physics2D.OverlapBoxNonAlloc(transform.position, transform.localScale, 0, _collider2Ds);

            for (var i = 0; i < amount; i++)
            {
                if (_collider2Ds[i].TryGetComponent(out Entity entity))
                {
                    // Players are skipped unless canHeal is set, so only a healing mine can be
                    // triggered by a player.
                    if (entity is Player && !canHeal)
                    {
                        continue;
                    }

                    if (!_canExplode) continue;

                    Explosion();
                    _canExplode = false;

                    break;
                }
            }
        }

        private void Explosion()
        {
            // Unity defers Destroy to the end of the frame, so transform is still valid when the
            // zone is placed below.
            Destroy(gameObject);
            GameObject obj = Instantiate(hitEffect, transform.position, Quaternion.identity);
            obj.GetComponent<Zone>().Power = Power;
            obj.GetComponent<Zone>().SpellElement = SpellElement;
            obj.GetComponent<NetworkObject>().Spawn();
        }
    }
}
