// Stand-in for the Unity engine: Tilemap and tiles. Not the engine's code.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object
    {
    }

    public class Tile : TileBase
    {
    }

    public class Tilemap : Component
    {
        private readonly Dictionary<Vector3Int, TileBase> _tiles = new Dictionary<Vector3Int, TileBase>();

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                _tiles.Remove(position);
            }
            else
            {
                _tiles[position] = tile;
            }
        }

        public bool HasTile(Vector3Int position) => _tiles.ContainsKey(position);

        public TileBase GetTile(Vector3Int position) => _tiles.TryGetValue(position, out TileBase tile) ? tile : null;

        /// <summary>
        /// Floors each axis as for unit cells; Unity instead follows the grid's cell size and
        /// layout.
        /// </summary>
        public Vector3Int LocalToCell(Vector3 localPosition) => new Vector3Int(Mathf.FloorToInt(localPosition.x),
            Mathf.FloorToInt(localPosition.y), Mathf.FloorToInt(localPosition.z));
    }
}
