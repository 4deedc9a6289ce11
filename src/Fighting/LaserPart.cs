/*
 * Hides one beam segment while it overlaps terrain, or while the segment before it is hidden, so a
 * chain of segments is cut off at the first wall. Each physics step it checks the terrain tilemap
 * at its own cell and at the cell one z layer below. It switches the sprite and the collider
 * together and publishes the result in active, where the next segment reads it.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Fighting
{
    public class LaserPart : NetworkBehaviour
    {
        [SerializeField] private GameObject previousPart;

        private Tilemap _tilemap;
        private bool _isPreviousPartNotNull;
        public bool active = true;
        private SpriteRenderer _spriteRenderer;
        private Collider2D _collider;

        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _collider = GetComponent<BoxCollider2D>();
            // The null check is cached in Awake, so assigning previousPart later does not update
            // this flag.
            _isPreviousPartNotNull = previousPart != null;
            _tilemap = GameObject.Find("Terrain").GetComponent<Tilemap>();
        }

        private void FixedUpdate()
        {
            Vector3 position = transform.position;
            Vector3Int currentPosition = _tilemap.LocalToCell(position);
            Vector3Int behindPosition = _tilemap.LocalToCell(position);
            behindPosition.z -= 1;

            if (_tilemap.HasTile(currentPosition) || _tilemap.HasTile(behindPosition) ||
                (_isPreviousPartNotNull && !previousPart.GetComponent<LaserPart>().active))
            {
                active = false;
                _spriteRenderer.enabled = false;
                _collider.enabled = false;
            }
            else
            {
                active = true;
                _spriteRenderer.enabled = true;
                _collider.enabled = true;
            }
        }
    }
}
