/*
 * Applies a timed status effect to a player. The owning client and the server each add the named
 * effects to Player for duration seconds. The owner keeps the object on its local player every
 * physics step, and only the server schedules its destruction.
 */
using UnityEngine;
using Unity.Netcode;

namespace Fighting
{
    public class Effect : NetworkBehaviour
    {
        [SerializeField] protected string effects;
        [SerializeField] protected int duration;

        public Entities.Player Player { get; set; }

        // Start is called before the first frame update
        private void Start()
        {
            // A server that does not own the object skips the local-player lookup, so Player must
            // already be set before Start runs there.
            if (!IsServer && !IsOwner) return;
            if (IsOwner)
            {
                Player = Tools.GetLocalPlayer();
            }

            if (IsServer)
            {
                Destroy(gameObject, duration);
            }

            Player.AddEffect(effects, duration);
        }

        // Update is called once per frame
        private void FixedUpdate()
        {
            if (!IsOwner) return;

            transform.position = Player.transform.position;
        }
    }
}
