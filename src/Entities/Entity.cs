using System;
using System.Collections;
using System.Collections.Generic;
using Fighting;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Tilemaps;
using Health = Entities.Temporals.Health;

namespace Entities
{
    /// <summary>
    /// Anything that lives and fights: stats, health, damage, timed effects and movement blocked by
    /// wall tiles.
    /// </summary>
    public class Entity : NetworkBehaviour
    {
        // Base stats in the form Stats(string) parses, e.g. "hp +500, def +20".
        [SerializeField] private string stats = "";
        [SerializeField] private Element element;
        public float height;
        public string entityName;
        public Tilemap tilemap;
        public Tilemap collisionTilemap;

        public FlatStats BaseStats { get; set; }
        public FlatStats CurrentStats { get; set; }
        public readonly Health health = new Health();
        public readonly Health maxHealth = new Health();
        public UI.Fighting.EntityInfo EntityInfo { get; private set; }

        public event Action OnStatsChange;

        // End time of each running effect, by its effect text.
        private readonly Dictionary<string, float> _effectEnds = new Dictionary<string, float>();

        /// <summary>
        /// A precise entity checks its way in short parts, so that a long step cannot cross a wall.
        /// </summary>
        protected virtual bool IsPrecise => false;

        private const float PreciseStep = 0.1f;

        public Vector3 FeetPosition => transform.position - new Vector3(0, 0, height);

        protected virtual void Awake()
        {
            BaseStats = new FlatStats(new Stats(stats));
            CurrentStats = new FlatStats(BaseStats);
        }

        public override void OnNetworkSpawn()
        {
            if (IsServer)
            {
                InvokeRepeating(nameof(RegenerateHealth), 1f, 1f);
            }
        }

        private void RegenerateHealth()
        {
            CurrentStats["hp"] = Mathf.Min(CurrentStats["hp"] + CurrentStats["hp-regen"], BaseStats["hp"]);
            StatChange();
        }

        /// <summary>
        /// Positive damage is scaled by the element matchup and the defence; negative damage heals up to
        /// the base hp.
        /// </summary>
        public void TakeDamage(float damage, Element damageElement)
        {
            if (damage > 0)
            {
                damage *= DamageManager.GetElementFactor(damageElement, element) *
                          DamageManager.GetResistanceFactor(CurrentStats["def"]);
            }

            CurrentStats["hp"] = Mathf.Min(CurrentStats["hp"] - damage, BaseStats["hp"]);
            if (CurrentStats["hp"] <= 0)
            {
                Die();
            }

            StatChange();
        }

        public virtual void Die()
        {
        }

        public void StatChange()
        {
            health.Value = CurrentStats["hp"];
            maxHealth.Value = BaseStats["hp"];
            OnStatsChange?.Invoke();
        }

        /// <summary>
        /// Applies an effect text such as "spd -50%, def +5" for duration seconds; the same text again
        /// renews the duration instead of stacking.
        /// </summary>
        public void AddEffect(string effects, int duration)
        {
            var running = _effectEnds.ContainsKey(effects);
            _effectEnds[effects] = Time.time + duration;
            if (!running)
            {
                StartCoroutine(ApplyEffect(effects));
            }
        }

        [ServerRpc(RequireOwnership = false)]
        public void AddEffectServerRpc(string effects, int duration)
        {
            AddEffect(effects, duration);
        }

        private IEnumerator ApplyEffect(string effects)
        {
            FlatStats change = new Stats(effects).Flatten(BaseStats);
            CurrentStats += change;
            StatChange();
            while (Time.time < _effectEnds[effects])
            {
                yield return null;
            }

            _effectEnds.Remove(effects);
            CurrentStats -= change;
            StatChange();
        }

        /// <summary>
        /// Returns position moved by distance along direction, or the position unchanged when the
        /// destination is blocked. A precise entity stops at the last free part of the way instead.
        /// </summary>
        public Vector3 Move(Vector3 position, Vector3 direction, float distance)
        {
            Vector3 step = direction.normalized * distance;
            if (!IsPrecise)
            {
                return IsBlocked(position + step) ? position : position + step;
            }

            int parts = Mathf.CeilToInt(distance / PreciseStep);
            Vector3 result = position;
            for (var part = 1; part <= parts; part++)
            {
                Vector3 next = position + step * part / parts;
                if (IsBlocked(next))
                {
                    break;
                }

                result = next;
            }

            return result;
        }

        private bool IsBlocked(Vector3 position)
        {
            if (tilemap != null)
            {
                Vector3Int cell = tilemap.LocalToCell(position);
                if (tilemap.HasTile(cell) || tilemap.HasTile(cell - new Vector3Int(0, 0, 1)))
                {
                    return true;
                }
            }

            return collisionTilemap != null && collisionTilemap.HasTile(collisionTilemap.LocalToCell(position));
        }

        /// <summary>
        /// Puts a name and health label (with its map dot) over the entity.
        /// </summary>
        protected void SetEntityInfo(bool friendly, bool localPlayer)
        {
            Transform canvas = GameObject.Find("SceneCanvas").transform;
            EntityInfo = Instantiate(Resources.Load<GameObject>("Prefabs/UI/EntityInfo"), canvas)
                .GetComponent<UI.Fighting.EntityInfo>();
            EntityInfo.SetEntity(this, Camera.main);
            if (localPlayer)
            {
                EntityInfo.SetAsLocalPlayer();
            }
            else if (friendly)
            {
                EntityInfo.SetFriendly();
            }
        }
    }
}
