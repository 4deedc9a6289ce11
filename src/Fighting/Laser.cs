/*
 * Runs a beam spell on the owning client. Each physics step it follows the local player and turns
 * toward the mouse. Every attackSpeed seconds it damages or heals whatever overlaps its composite
 * collider. Once duration has passed, it asks the server to destroy it. Start has to run before
 * FixedUpdate because it caches the camera, the collider, the player and the element of the spell
 * selected in SpellBar. Damage and healing grow with the caster's power stat as a percentage.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace Fighting
{
    public class Laser : NetworkBehaviour
    {
        [SerializeField] protected internal int baseAttackDamage;
        [SerializeField] protected internal int baseHealAmount;
        [SerializeField] protected internal float duration;
        [SerializeField] protected internal float attackSpeed;
        [SerializeField] protected internal bool canHeal;
        [SerializeField] protected internal string effectList;

        private Entities.Player _player;
        private CompositeCollider2D _collider;
        /// <summary>
        /// _attackTimer starts at zero, so the first hit lands on the first step; _durationTimer
        /// counts up toward duration.
        /// </summary>
        private float _attackTimer, _durationTimer;
        private Camera _camera;
        private Element _element;

        // Start is called before the first frame update
        private void Start()
        {
            if (!IsOwner)
            {
                return;
            }

            _camera = Camera.main;
            _collider = GetComponent<CompositeCollider2D>();
            _player = Tools.GetLocalPlayer();

            // The element is read once at spawn, so choosing another spell later does not change
            // this beam's element.
            _element = FindObjectOfType<SpellBar>().SelectedElement;
        }

        // Update is called once per frame
        private void FixedUpdate()
        {
            if (!IsOwner)
            {
                return;
            }

            transform.position = _player.transform.position;

            // The z part is dropped so that LookRotation about the forward axis only turns the
            // beam in the 2D plane, pointing its up axis at the cursor.
            Vector3 direction = _camera.ScreenToWorldPoint(Input.mousePosition) - transform.position;
            direction.z = 0;

            transform.rotation = Quaternion.LookRotation(Vector3.forward, direction);

            if (_durationTimer <= duration)
            {
                _durationTimer += Time.deltaTime;

                if (_attackTimer <= 0)
                {
                    // The composite geometry is rebuilt right before the overlap query, so the
                    // query uses the current shape of the colliders it is made from.
                    _collider.GenerateGeometry();
                    ContactFilter2D filter = new ContactFilter2D().NoFilter();
                    var results = new List<Collider2D>();

                    Physics2D.OverlapCollider(_collider, filter, results);

                    foreach (var collider2D in results)
                    {
                        if (collider2D.TryGetComponent(out Entities.Entity entity))
                        {
                            if (entity == _player)
                            {
                                continue;
                            }

                            if (entity is Entities.Player && !canHeal)
                            {
                                continue;
                            }

                            if (entity is Entities.Player)
                            {
                                // Heal is passed as negative damage and grows with power as a
                                // percentage, e.g. heal 10 at power 50 gives -15.
                                entity.TakeDamage(-(baseHealAmount + (baseHealAmount * _player.CurrentStats["power"] / 100)),
                                    _element);
                            }
                            else
                            {
                                // Damage is scaled by the caster's power, not the target's. For
                                // example, base 20 at power 50 gives 20 + 20 * 50 / 100 = 30.
                                entity.TakeDamage(baseAttackDamage + (baseAttackDamage * _player.CurrentStats["power"] / 100),
                                    _element);
                                if (effectList != null && effectList != "")
                                {
                                    // A non-empty effect list is applied to each non-player hit
                                    // with a duration of 1, once per tick that hits it.
                                    entity.AddEffectServerRpc(effectList, 1);
                                }
                            }
                        }
                    }

                    // Resetting here and then subtracting each step's delta below spaces the hits
                    // attackSpeed seconds apart.
                    _attackTimer = attackSpeed;
                }

                _attackTimer -= Time.deltaTime;
            }
            else
            {
                // After duration, this request is sent on every physics step until the server has
                // destroyed the object.
                SpellEndServerRpc();
            }
        }

        /// <summary>
        /// By default only the owner may call this. Destroying the spawned network object on the
        /// server removes it for all clients.
        /// </summary>
        [ServerRpc]
        private void SpellEndServerRpc()
        {
            Destroy(gameObject);
        }
    }
}
