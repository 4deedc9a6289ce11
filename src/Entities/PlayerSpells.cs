/*
 * Server side of spell casting: it builds the spell object from a Resources path, hands it the
 * caster's power, element and player, and spawns it owned by the casting client.
 */
using Fighting;
using Fighting.Spells;
using Items;
using Unity.Netcode;
using UnityEngine;

namespace Entities
{
    public partial class Player
    {
        public Player()
        {
            height = Height;
        }

        /// <summary>
        /// Server RPC that creates the spell cast by the client at the player and spawns it owned by that
        /// client.
        /// </summary>
        [ServerRpc]
        private void CastSpellServerRpc(ulong clientId, float power, Element element, string spellPath,
            SpellType type, Vector3 direction)
        {
            // Each prefab path is loaded from Resources once and then served from the cache.
            if (!_spellPrefabs.TryGetValue(spellPath, out GameObject prefab))
            {
                prefab = Resources.Load<GameObject>(spellPath);
                _spellPrefabs[spellPath] = prefab;
            }

            GameObject spell = Instantiate(prefab, transform.position, Quaternion.identity);
            if (spell.TryGetComponent(out ISpellPrefab spellPrefab))
            {
                spellPrefab.Power = power;
                spellPrefab.SpellElement = element;
            }

            if (spell.TryGetComponent(out Effect effect)) effect.Player = this;
            if (spell.TryGetComponent(out Mine mine)) mine.Player = this;

            SpellCast.ApplyToPrefab(spell, type, transform.position, direction, this);
            // Spawning comes after every component has been set up.
            spell.GetComponent<NetworkObject>().SpawnWithOwnership(clientId);
        }
    }
}
