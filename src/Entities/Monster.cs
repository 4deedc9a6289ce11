/*
 * Base for hostile entities whose concrete kinds supply movement, following and attacking. On
 * spawn every peer looks up the terrain and collision tilemaps and shows a hostile label. Only the
 * server then polls every half second to pick the nearest player in range and to run the
 * subclass's follow loop. A projectile carries the monster's current power as its damage. Death
 * sends the full loot list and xp to each player before the monster despawns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fighting;
using Movement;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Entities
{
    /// <summary>
    /// A hostile entity: on the server it targets the nearest player in range, follows it and attacks;
    /// its death hands its loot and xp to every player.
    /// </summary>
    public abstract class Monster : Entity
    {
        /// <summary>
        /// One drop entry, serialized so it can be filled in the inspector; amount defaults to a
        /// single item.
        /// </summary>
        [Serializable]
        public class Loot
        {
            public int itemId;
            public int amount = 1;
        }

        protected CustomAnimator _animator;
        [SerializeField] protected int nbDirections = 8;
        [SerializeField] protected string walkAnimation = "";
        [SerializeField] protected string idleAnimation = "";
        [SerializeField] protected string attackAnimation = "";
        protected bool _hasAttackAnimation;
        [SerializeField] protected float attackRange;
        [SerializeField] protected float attackCooldown = 1f;
        [SerializeField] protected GameObject projectile;
        [SerializeField] private float projectileSpeed = 5f;
        [SerializeField] private float detectionRange = 10f;
        [SerializeField] private List<Loot> loot = new List<Loot>();
        [SerializeField] private int xp;

        protected Player _currentTarget;
        protected List<int> _path;
        protected float _pathIndex;
        protected bool _isMoving;
        protected bool _isAttacking;
        protected Vector3 _lastTargetPosition;

        protected override void Awake()
        {
            base.Awake();
            _animator = GetComponent<CustomAnimator>();
            // An empty animation name means the monster has no attack animation.
            _hasAttackAnimation = attackAnimation != "";
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // The tilemaps are found by scene object name and set on every peer, so Move's wall
            // checks see them wherever it is called.
            tilemap = GameObject.Find("Terrain").GetComponent<Tilemap>();
            collisionTilemap = GameObject.Find("Decoration (col)").GetComponent<Tilemap>();
            SetEntityInfo(false, false);
            // Target search and following run only on the server; clients only keep the label set
            // above.
            if (!IsServer) return;
            InvokeRepeating(nameof(FindTarget), 0f, 0.5f);
            InvokeRepeating(nameof(FollowTargetLoop), 0f, 0.5f);
        }

        protected abstract void FixedUpdate();

        protected abstract IEnumerator Attack();

        protected abstract void FollowTargetLoop();

        /// <summary>
        /// Targets the nearest player within the detection range, or none.
        /// </summary>
        private void FindTarget()
        {
            Player nearest = null;
            // Starting at the detection range means a player farther away is never picked; a
            // player at exactly the current best distance replaces it, so ties go to the later one
            // found.
            float nearestDistance = detectionRange;
            foreach (var player in FindObjectsOfType<Player>())
            {
                float distance = Pathfinding.IsometricDistance(transform.position, player.transform.position);
                if (distance > nearestDistance) continue;
                nearest = player;
                nearestDistance = distance;
            }

            _currentTarget = nearest;
        }

        protected void ShootProjectile()
        {
            if (_currentTarget == null) return;
            GameObject shot = Instantiate(projectile, transform.position, Quaternion.identity);
            Vector3 direction = _currentTarget.transform.position - transform.position;
            direction.z = 0;
            shot.GetComponent<Rigidbody2D>().AddForce(direction.normalized * projectileSpeed, ForceMode2D.Impulse);
            // Damage is the power at the moment of firing and is not updated afterwards.
            shot.GetComponent<MonsterProjectile>().damages = CurrentStats["power"];
            shot.GetComponent<NetworkObject>().Spawn();
        }

        public override void Die()
        {
            if (!IsServer) return;
            foreach (var player in FindObjectsOfType<Player>())
            {
                foreach (var item in loot)
                {
                    player.LootItemsClientRpc(item.itemId, item.amount);
                }

                player.GainXpClientRpc(xp);
            }

            EntityInfo.Destroy();
            GetComponent<NetworkObject>().Despawn();
        }
    }
}
