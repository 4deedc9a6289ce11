/*
 * Drives a boss monster that stays tied to its spawn point, chases its target along computed
 * paths, and runs an attack loop once it stops. OnNetworkSpawn records the spawn position, finds
 * child transforms and loads animations. FixedUpdate then refreshes the optional health bar, sends
 * the boss back through Respawn when it strays past maxRange, and either advances along _path or
 * starts the Attack coroutine. FollowTargetLoop refills _path asynchronously. Attack alternates
 * between random teleports near the spawn and randomly chosen attack prefabs until the target
 * leaves range. On the host, the boss's death also kills every Player found in the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fighting;
using Movement;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Entities
{
    public class Boss : Monster
    {
        private RectTransform _healthBar;
        private TextMeshProUGUI _healthDisplay;
        [SerializeField] private string teleportAnimation = "";
        [SerializeField] private int attackAnimationSpeed = 1;

        /// <summary>
        /// Leash distance from the spawn position; FixedUpdate calls Respawn when the boss is
        /// isometrically farther away than this.
        /// </summary>
        [SerializeField] private float maxRange;
        [SerializeField] private float attackAnimationDelay;
        [SerializeField] private float teleportationAnimationDelay;
        /// <summary>
        /// Distance from spawn beyond which Attack teleports instead of attacking, but only when a
        /// teleport animation exists.
        /// </summary>
        [SerializeField] private int teleportationRangeTrigger;
        /// <summary>
        /// Half-width of the random teleport offset. Random.Range with ints excludes its upper
        /// bound, so a value of 3 gives offsets from -3 to 2 on each axis.
        /// </summary>
        [SerializeField] private int teleportationRange;
        /// <summary>
        /// Attack keeps looping only while the target's playerFeet are within this isometric
        /// distance of the boss pivot.
        /// </summary>
        [SerializeField] private float bossRangeAttack;
        /// <summary>
        /// Seconds between choosing a projectile prefab and ShootProjectile running;
        /// AttackAnimation is called at once, so the animation starts before the shot.
        /// </summary>
        [SerializeField] private float bossProjectileDelay;


        public List<GameObject> attackPrefabs;

        private bool _inAction = false;

        private Transform _pivotBoss;
        private Transform _pivotPlayer;
        private GameObject _attackPrefab;
        private Vector3 _spawnPosition;
        private Vector3 _posBoss;
        private Vector3 _posTarget;
        private Vector3 _centerTeleportation;
        private float _orientation;
        private bool _hasTeleportAnimation;
        private bool _hasHealthBar;

        #region Animators

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // The spawn position anchors the maxRange leash, the teleport trigger distance and the
            // teleport center.
            _spawnPosition = transform.position;
            _pivotBoss = transform.Find("Pivot");

            // The health bar is optional. Without a "Boss Bar" child, both OnNetworkSpawn and
            // FixedUpdate skip every bar update, and _healthBar and _healthDisplay stay unset.
            _hasHealthBar = transform.Find("Boss Bar") != null;

            if (_hasHealthBar)
            {
                _healthBar = transform.Find("Boss Bar").Find("HealthBar").GetComponent<RectTransform>();
                _healthDisplay = transform.Find("Boss Bar").Find("HealthBar").Find("Text").GetComponent<TextMeshProUGUI>();
                transform.Find("Boss Bar").Find("BossName").GetComponent<TextMeshProUGUI>().text = entityName;

                _healthDisplay.text = Mathf.FloorToInt(CurrentStats["hp"]).ToString() + " / " +
                                    Mathf.FloorToInt(BaseStats["hp"]).ToString();

                // Bar width is the hp fraction times 933, with a fixed height; for example, 500 of
                // 1000 hp gives a width of 466.5.
                _healthBar.sizeDelta = new Vector2(CurrentStats["hp"] / BaseStats["hp"] * 933, 46.57f);
            }

            // An empty teleportAnimation turns teleporting off completely, because Attack checks
            // _hasTeleportAnimation before it chooses a teleport.
            _hasTeleportAnimation = teleportAnimation != "";
            if (_hasTeleportAnimation)
            {
                _animator.LoadAnimation("teleporting", "sprites/Entities/" + teleportAnimation, nbDirections);
            }

            if (_hasAttackAnimation)
            {
                _animator.LoadAnimation("attacking", "sprites/Entities/" + attackAnimation, nbDirections);
            }

            _animator.LoadAnimation("walk", "sprites/Entities/" + walkAnimation, nbDirections);
            _animator.LoadAnimation("idle", "sprites/Entities/" + idleAnimation, nbDirections);
        }

        protected override void FixedUpdate()
        {
            if (_hasHealthBar)
            {
                _healthDisplay.text = Mathf.FloorToInt(CurrentStats["hp"]).ToString() + " / " +
                                    Mathf.FloorToInt(BaseStats["hp"]).ToString();

                _healthBar.sizeDelta = new Vector2(CurrentStats["hp"] / BaseStats["hp"] * 933, 46.57f);
            }

            // Leaving the leash restores hp and clears the target and path, so the stop branch
            // just below runs in the same tick.
            if (Pathfinding.IsometricDistance(transform.position, _spawnPosition) > maxRange)
            {
                Respawn();
            }

            // If no target or reached path index, stops
            if (_currentTarget == null || _path == null || _pathIndex >= _path.Count)
            {
                _isMoving = false;

                // Check attacks
                if (!_isAttacking && _currentTarget != null)
                {
                    _animator.SetAnimation("idle");
                    _isAttacking = true;
                    // _isAttacking is set before the coroutine starts, so later ticks don't start
                    // a second Attack; Attack clears the flag when its loop ends.
                    StartCoroutine(Attack());
                }

                return;
            }

            // Set movement animations if starts moving
            if (!_isMoving)
            {
                _animator.SetAnimation("walk");
                _isMoving = true;
            }

            int nextDirection = _path[(int)_pathIndex];
            _animator.SetDirection(nextDirection);

            Vector3 directionVector = Pathfinding.DirectionToCoordinates(nextDirection);

            float deltaDistance = CurrentStats["spd"] * Time.fixedDeltaTime;
            transform.position = Move(transform.position, directionVector, deltaDistance);

            // Path progress is counted in indices, so distance moved is converted at
            // Pathfinding.Offset units per index.
            const float ratioIndexDistance = Pathfinding.Offset;
            float deltaIndex = deltaDistance / ratioIndexDistance;
            // Diagonal steps are longer by Pathfinding.Diagonal, root two
            if (nextDirection % 2 == 1) deltaIndex /= Pathfinding.Diagonal;

            // _pathIndex is fractional. The int cast above picks the current step, and that step
            // is finished once the index passes the next whole number.
            _pathIndex += deltaIndex;
        }
        #endregion Animators

        public override void Die()
        {
            // Only on the host is every Player found killed, and this happens before the boss's
            // own death runs.
            if (IsHost)
            {
                var players = FindObjectsOfType<Player>();
                foreach (var player in players)
                {
                    player.Die();
                }
            }

            base.Die();
        }

        protected override IEnumerator Attack()
        {
            // Range is checked again before every attack. A target that walks out of
            // bossRangeAttack, or is cleared, ends the loop and lets FixedUpdate go back to
            // chasing.
            yield return new WaitForSeconds(0.1f);

            // Attack right
            while (_currentTarget != null &&
                   Pathfinding.IsometricDistance(_currentTarget.transform.Find("playerFeet").position,
                       _pivotBoss.position) <= bossRangeAttack)
            {
                Transform target = _currentTarget.transform.Find("playerFeet");
                _posTarget = target.transform.position;
                _posBoss = _pivotBoss.transform.position;

                // Teleport when the boss has drifted more than teleportationRangeTrigger from
                // spawn, or when the target is closer than 2 units. RandomTeleport is delayed by
                // teleportationAnimationDelay, so the animation starts before the position jumps.
                if (_hasTeleportAnimation && (Pathfinding.IsometricDistance(_spawnPosition, transform.position) > teleportationRangeTrigger || Pathfinding.IsometricDistance(_posBoss, _posTarget) < 2))
                {
                    TeleportAnimation();
                    Invoke(nameof(RandomTeleport), teleportationAnimationDelay);
                }
                else
                {
                    _attackPrefab = attackPrefabs[Random.Range(0, attackPrefabs.Count)];
                    if (_attackPrefab.GetComponent<MonsterProjectile>() != null)
                    {
                        // Stores the chosen prefab in the inherited projectile field before
                        // ShootProjectile is invoked after bossProjectileDelay.
                        projectile = _attackPrefab;
                        Invoke(nameof(ShootProjectile), bossProjectileDelay);
                        AttackAnimation();
                    }
                    else
                    {
                        float deltaX = _posTarget.x - _posBoss.x;
                        // The vertical difference is doubled before the angle is taken. Atan only
                        // returns -90 to 90 degrees, so 180 is added for targets on the left; for
                        // example, deltaX = -1 and deltaY = 0 give 0, then 180.
                        float deltaY = (_posTarget.y - _posBoss.y) * 2;
                        _orientation = (float)(Math.Atan(deltaY / deltaX) * 180 / Math.PI);
                        if (deltaX < 0)
                        {
                            _orientation += 180;
                        }

                        Invoke(nameof(AttackAnimation), attackAnimationDelay);
                        AttackFront();
                    }
                }

                // attackCooldown spaces the iterations, while the teleport and projectile invokes
                // fire on their own timers during this wait.
                yield return new WaitForSeconds(attackCooldown);
            }

            _isAttacking = false;
        }

        private void AttackFront()
        {
            // Placed at the boss pivot's x and y but the target's z, tilted 60 degrees on x, with
            // the angle from Attack shifted by -90 on z; NetworkObject.Spawn replicates it across
            // the network.
            var attackItem = Instantiate(_attackPrefab, new Vector3(_posBoss.x, _posBoss.y, _posTarget.z),
                Quaternion.Euler(60f, 0f, _orientation - 90));
            attackItem.GetComponent<NetworkObject>().Spawn();
        }

        private void Respawn()
        {
            // Restores full hp and forgets the target and path, so FixedUpdate keeps the boss idle
            // at spawn until a new target is set.
            transform.position = _spawnPosition;
            CurrentStats["hp"] = BaseStats["hp"];
            _currentTarget = null;
            _pathIndex = 0;
            _path = null;
        }

        private void AttackAnimation()
        {
            if (_hasAttackAnimation)
            {
                _animator.PlayAnimationOnce("attacking");
            }
        }

        private void TeleportAnimation()
        {
            if (_hasTeleportAnimation)
            {
                _animator.PlayAnimationOnce("teleporting");
            }
        }

        private void RandomTeleport()
        {
            // Offsets are picked separately per axis around a center 10 units left of spawn, not
            // around the boss's current position.
            int x = Random.Range(-teleportationRange, teleportationRange);
            int y = Random.Range(-teleportationRange, teleportationRange);
            _centerTeleportation =
                new Vector3(_spawnPosition.x - 10, _spawnPosition.y, _spawnPosition.z);
            Vector3 destinationTeleportation = new Vector3(_centerTeleportation.x + x,
                _centerTeleportation.y + y, _centerTeleportation.z);
            transform.position = destinationTeleportation;
        }

        protected override async void FollowTargetLoop()
        {
            if (_currentTarget == null)
                return;

            // The path starts from the boss pivot, while the target is measured at its playerFeet
            // child.
            Vector3 startPosition = _pivotBoss.position;
            Vector3 targetPosition = _currentTarget.transform.Find("playerFeet").position;

            // Doesn't recompute path if target hasn't moved
            if (_lastTargetPosition == targetPosition)
                return;

            _lastTargetPosition = targetPosition;
            // Progress restarts at the first step of whatever _path holds until the awaited
            // FindPath replaces it.
            _pathIndex = 0;

            // Get target position: if attack range is > 5 then target should be positionned at
            // the maximum of the attackRange else, no needs to change
            Vector3 destinationPosition = targetPosition;

            if (attackRange > 5 && Pathfinding.IsometricDistance(startPosition, targetPosition) < attackRange)
            {
                // direction points from the target toward the boss, so the destination ends up
                // about attackRange units from the target, on the boss's side, and a ranged boss
                // backs off instead of closing in.
                Vector3 direction = FeetPosition - _currentTarget.FeetPosition;
                destinationPosition += direction.normalized * attackRange;
            }

            _path = await Pathfinding.FindPath(startPosition, this, destinationPosition, attackRange);
        }
    }
}
