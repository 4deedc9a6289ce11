/*
 * Trigger area that deals its fixed Neutral-element damage once to each player whose feet collider
 * stays inside it.
 */
using System.Collections.Generic;
using Entities;
using Unity.Netcode;
using UnityEngine;

namespace Fighting {
    public class DamageZone : NetworkBehaviour {
        [SerializeField] private int attackDamage;

        /// <summary>
        /// Network ids of players this zone has already hit. The list lasts as long as the zone, so
        /// each player is hit at most once per zone.
        /// </summary>
        private List<ulong> _alreadyHit = new List<ulong>();
    
        private void OnTriggerStay2D(Collider2D other) {
            if (other.name == "playerFeet" && _alreadyHit.Contains(other.transform.parent.GetComponent<NetworkObject>().NetworkObjectId)) {
                return;
            }

            if (other.name == "playerFeet" && other.transform.parent.TryGetComponent<Player>(out var player)) {
                player.TakeDamage(attackDamage, Element.Neutral);
                _alreadyHit.Add(other.transform.parent.GetComponent<NetworkObject>().NetworkObjectId);
            }
        }
    }
}
