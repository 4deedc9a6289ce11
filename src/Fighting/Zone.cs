/*
 * Server-side area spell that, for duration seconds, hits every entity inside a box the size of
 * its scale once every attackSpeed seconds. Non-players take damage scaled by Power and receive
 * effectList for effectDuration. Players are healed with the same scaling, but only when canHeal
 * is on. Power and SpellElement have to be set before spawning, as Mine and Projectile do.
 */
using UnityEngine;
using Unity.Netcode;
using Entities;
using Fighting.Spells;

namespace Fighting
{
    public class Zone : NetworkBehaviour, ISpellPrefab
    {
        [SerializeField] protected int baseAttackDamage;
        [SerializeField] protected int baseHealAmount;
        [SerializeField] protected float duration;
        [SerializeField] protected float attackSpeed;
        [SerializeField] protected bool canHeal;
        [SerializeField] protected string effectList;
        [SerializeField] protected int effectDuration;

        /// <summary>
        /// Both timers start at zero, so the first hit lands on the first server frame.
        /// </summary>
        private float _attackTimer, _durationTimer;

        public float Power { get; set; }
        public Element SpellElement { get; set; }

        // Update is called once per frame
        private void Update()
        {
            if (!IsServer) return;

            if (_durationTimer <= duration)
            {
                _durationTimer += Time.deltaTime;

                if (_attackTimer <= 0)
                {
                    var colliders = Physics2D.OverlapBoxAll(transform.position, transform.localScale, 0);

                    foreach (Collider2D collider in colliders)
                    {
                        if (!collider.TryGetComponent(out Entity entity)) continue;
                        if (entity is Player && !canHeal) continue;

                        if (entity is Player)
                        {
                            // Healing is passed as negative damage. For example, heal 10 at Power
                            // 50 gives -15.
                            entity.TakeDamage(-(baseHealAmount + (baseHealAmount * Power / 100)), SpellElement);
                        }
                        else
                        {
                            entity.TakeDamage(baseAttackDamage + (baseAttackDamage * Power / 100), SpellElement);

                            if (effectList != null)
                            {
                                entity.AddEffectServerRpc(effectList, effectDuration);
                            }
                        }
                    }

                    // Subtracting each frame's delta below spaces the hits attackSpeed seconds
                    // apart.
                    _attackTimer = attackSpeed;
                }

                _attackTimer -= Time.deltaTime;
            }
            else
            {
                // This is called from the server itself and repeats every frame until the object
                // is destroyed.
                EndZoneServerRpc();
            }
        }

        [ServerRpc]
        private void EndZoneServerRpc()
        {
            Destroy(gameObject);
        }
    }
}
