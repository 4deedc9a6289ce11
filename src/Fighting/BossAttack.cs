using System.Collections;
using System.Collections.Generic;
using Entities;
using Unity.Netcode;
using UnityEngine;

namespace Fighting {
    /// <summary>
    /// Boss attack telegraph. The damage zone turns on after delay seconds, and the whole object is
    /// destroyed by the server after destroyDelay.
    /// </summary>
    public class BossAttack : NetworkBehaviour {
        private Animator _animator;
        [SerializeField] private float delay;
        [SerializeField] private float destroyDelay;
        [SerializeField] private GameObject attackZone;

        // Start is called before the first frame update
        void Start() {
            // The zone starts inactive so nothing is hit before the telegraph delay is over.
            attackZone.SetActive(false);
            _animator = GameObject.Find("Targetzone").GetComponent<Animator>();
            Invoke(nameof(ActivateDamage), delay);
            StartCoroutine(DelayedDestroy());
        }

        private IEnumerator DelayedDestroy() {
            yield return new WaitForSeconds(destroyDelay);
            if (IsServer) Destroy(gameObject);
        }

        private void ActivateDamage() {
            attackZone.SetActive(true);
        }
    }
}
