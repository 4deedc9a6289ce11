/*
 * Drives a player entity: Update turns the configured keys into a movement vector, and FixedUpdate
 * moves it with Entity.Move at its "spd" stat and switches the animator between idle and run. A
 * dash spends a capacity that drains while dashing and refills otherwise, shown as the width of
 * the Dash Mask bar. Input is read only in solo mode or for the local networked player.
 */
using Entities;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Movement
{
    public class Move : NetworkBehaviour
    {
        private CustomAnimator _animator;
        private Entity _entity;
        private RectTransform _dashMask;
        private const float DashMaxCapacity = 1f;
        private bool _isDashing;
        private float _dashCapacity;
        private Vector3 _movement;
        private bool _isMoving;
        
        [SerializeField]
        private bool isSolo;

        void Start()
        {
            _entity = GetComponent<Entity>();
            // The tilemaps and dash bar are found by object name, so these scene objects must
            // exist when Start runs.
            _entity.tilemap = GameObject.Find("Terrain").GetComponent<Tilemap>();
            _entity.collisionTilemap = GameObject.Find("Decoration (col)").GetComponent<Tilemap>();

            _dashMask = GameObject.Find("Dash Mask").GetComponent<RectTransform>();
            _animator = GetComponent<CustomAnimator>();
            
            // Each sheet is loaded as 8 directions, so its sprite count must be a multiple of 8.
            _animator.LoadAnimation("walk", "sprites/Entities/Walking_character", 8);
            _animator.LoadAnimation("run", "sprites/Entities/Mage_run", 8);
            _animator.LoadAnimation("idle", "sprites/Entities/Mage_idle", 8);
            
            if (isSolo && Camera.main is not null) {
                Camera.main.GetComponent<CameraFollow>().SetTarget(transform);
                _animator.SetAnimation("idle");
            }

            if (!isSolo && IsLocalPlayer) {
                _animator.SetAnimation("idle");
            }
        }

        public override void OnNetworkSpawn()
        {
            if (!IsLocalPlayer) return;

            transform.position = new Vector3(-7.5f, 1, 22.25f);

            if (Camera.main is not null)
                Camera.main.GetComponent<CameraFollow>().SetTarget(transform);
        }

        void Update()
        {
            if (!IsLocalPlayer && !isSolo) return;
            
            // Once a dash starts, _movement stops updating, so the dash keeps the direction held
            // when it began.
            if (!_isDashing && Input.GetKeyDown(UI.CustomInputManager.dashKey)) _isDashing = true;

            if (_isDashing) return;
            
            _movement = Vector3.zero;

            if (Input.GetKey(UI.CustomInputManager.upKey)) _movement += Vector3.up;
            if (Input.GetKey(UI.CustomInputManager.downKey)) _movement += Vector3.down;
            if (Input.GetKey(UI.CustomInputManager.leftKey)) _movement += Vector3.left;
            if (Input.GetKey(UI.CustomInputManager.rightKey)) _movement += Vector3.right;
        }

        /// <summary>
        /// The stat is treated as units per second, so this is the distance for one FixedUpdate
        /// step.
        /// </summary>
        float Speed => _entity.CurrentStats["spd"] * Time.fixedDeltaTime;

        void FixedUpdate() {
            if (_isDashing) {
                if (_dashCapacity <= 0) {
                    // The step that finds capacity empty ends the dash, skips recharging, and then
                    // animates and moves normally.
                    _isDashing = false;
                }
                else {
                    // Capacity drains at 4 per second, so a full dash lasts about 0.25 s. The
                    // multiplier falls from 5 to 1; at capacity 0.5 it is 3. Animation is not
                    // updated during a dash.
                    _dashCapacity = Mathf.Max(0, _dashCapacity - Time.fixedDeltaTime * 4);
                    float dashMultiplier = 1 + 4 * _dashCapacity / DashMaxCapacity;

                    transform.position = _entity.Move(transform.position, _movement, Speed * dashMultiplier);
                    UpdateDashMask();

                    return;
                }
            }
            else if (_dashCapacity < DashMaxCapacity) {
                // Refills at 1 per second, so an empty bar is full after about a second; a dash
                // started earlier is shorter.
                _dashCapacity += Time.fixedDeltaTime;
                UpdateDashMask();
            }

            Animate();
            transform.position = _entity.Move(transform.position, _movement, Speed);
        }

        

        private void UpdateDashMask() => _dashMask.sizeDelta = new Vector2(_dashCapacity / DashMaxCapacity * 40, 40);

        private void Animate() {
            var direction = Positions.GetDirection(_movement);

            if (direction == -1) {
                if (_isMoving) {
                    _animator.SetAnimation("idle");
                    _isMoving = false;
                }

                return;
            }

            // The animation is set only when moving starts or stops, since SetAnimation restarts
            // at frame 0.
            if (!_isMoving) {
                _animator.SetAnimation("run");
                _isMoving = true;
            }

            _animator.SetDirection(direction);
        }
    }
}
