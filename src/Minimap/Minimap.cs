/*
 * Builds an optional minimap image from tilemaps and scrolls it to follow the camera, opening and
 * closing it with the map key. Start registers the bounds with Tools. It then, only if buildMap is
 * set, paints one pixel per cell in the average colour of the highest tile sprite and writes the
 * PNG into Resources. Each frame, Update turns the camera's ground position into isometric
 * coordinates and shifts the dot container the opposite way.
 */
using System.Collections.Generic;
using System.IO;
using Movement;
using UI;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Minimap
{
    public class Minimap : MonoBehaviour
    {
        [SerializeField] private List<Tilemap> tilemaps;
        [SerializeField] public BoundsInt bounds;
        [SerializeField] private bool buildMap;

        private static readonly int IsOpen = Animator.StringToHash("isOpen");

        private readonly List<string> _tileSheetNames = new() {"spritesheet", "temple_tiles", "forest-tiles", "Forest Decorations"};

        private readonly List<string> _buildingNames = new()
        {
            "Blue_Tent", "Blue_Tent_Bis", "campfire", "Grave", "Green_Tent", "Green_tent_Bis", "Red_Tent",
            "Red_Tent_Bis", "Pillar_1"
        };

        /// <summary>
        /// Average colour for each sprite name, filled by LoadTiles; only names present here are
        /// painted.
        /// </summary>
        private readonly Dictionary<string, Color> _tileColors = new();
        private bool _isOpen;
        private Animator _animator;
        private Transform _cameraTransform;
        private RectTransform _mapRect;

        private void Start()
        {
            Tools.SetMapBounds(bounds);
            if (buildMap) BuildMap();
            _cameraTransform = Camera.main.transform;
            _mapRect = Tools.GetMapDotContainer().GetComponent<RectTransform>();
            _animator = transform.Find("Frame").GetComponent<Animator>();
        }

        private void Update()
        {
            if (Input.GetKeyDown(CustomInputManager.mapKey)) Toggle();
            if (_cameraTransform is null) return;
            // The player's height is taken off the camera's z first so the map centres on the
            // ground it looks at.
            var cameraPositionIso = Positions.WorldToIso(_cameraTransform.position - new Vector3(0, 0, Entities.Player.Height));
            // The container moves against the camera's isometric position, offset by the bounds
            // minima so the image origin stays aligned with map cell (xMin, yMin). Image x is
            // driven by tile y, matching the transposed texture in BuildMap.
            _mapRect.localPosition = new Vector3(-bounds.yMin - cameraPositionIso.x, bounds.xMin - cameraPositionIso.y);
        }

        private void Toggle()
        {
            _isOpen = !_isOpen;
            _animator.SetBool(IsOpen, _isOpen);
        }

        /// <summary>
        /// Copies only the sprite's rect out of its sheet into a temporary texture, reads it back,
        /// then destroys the temporary. Pixels with alpha below 0.9 add nothing to the sums but
        /// still count in the divisor. The returned colour has alpha 1.
        /// </summary>
        private static Color ComputeAverageColor(Sprite sprite)
        {
            var tmpTexture = new Texture2D((int)sprite.textureRect.width, (int)sprite.textureRect.height);
            tmpTexture.SetPixels(sprite.texture.GetPixels((int)sprite.textureRect.x, (int)sprite.textureRect.y,
                (int)sprite.textureRect.width, (int)sprite.textureRect.height));
            tmpTexture.Apply();
            var colors = tmpTexture.GetPixels();
            Destroy(tmpTexture);
            float r = 0, g = 0, b = 0;
            for (var i = 0; i < colors.Length; i++)
            {
                if (colors[i].a < 0.9f) continue;
                r += colors[i].r;
                g += colors[i].g;
                b += colors[i].b;
            }

            // Divisor is the total pixel count over 2.1. Example: 100 pixels, 40 opaque with red
            // 0.5 gives r = 20 and c ≈ 47.6, so red ≈ 0.42.
            var c = colors.Length / 2.1f;
            return new Color(r / c, g / c, b / c);
        }

        private string GetHighestTileName(int x, int y, Tilemap tilemap)
        {
            var tileName = "";
            // Scans from z = 50 down to z = -49 and takes the first tile found, so the topmost
            // layer wins. An empty string means no tile in that range.
            for (var z = 50; z > -50; z--)
            {
                var pos = new Vector3Int(x, y, z);
                if (!tilemap.HasTile(pos)) continue;
                tileName = tilemap.GetTile(pos).name;
                break;
            }

            return tileName;
        }

        private void LoadTiles()
        {
            // Buildings load after tile sheets, so a building sprite overwrites a tile sprite of
            // the same name.
            foreach (var path in _tileSheetNames)
            foreach (var tile in Resources.LoadAll<Sprite>("tiles/" + path))
            {
                _tileColors[tile.name] = ComputeAverageColor(tile);
            }
            
            foreach (var path in _buildingNames)
            foreach (var building in Resources.LoadAll<Sprite>("sprites/Building/" + path))
            {
                _tileColors[building.name] = ComputeAverageColor(building);
            }
        }

        private void BuildMap()
        {
            LoadTiles();
            // The texture is transposed: width follows the y extent and height follows the x
            // extent.
            var minimapTexture = new Texture2D(bounds.size.y, bounds.size.x);
            var color = new Color(0, 0, 0, 0); // Background color is transparent
            // Cleared to transparent first, so cells with no known tile stay see-through.
            for (var x = 0; x < bounds.size.x; x++)
            for (var y = 0; y < bounds.size.y; y++)
                minimapTexture.SetPixel(y, x, color);

            // Tilemaps are painted in list order, so a later tilemap overwrites earlier ones
            // wherever it has a known tile.
            foreach (var tilemap in tilemaps)
            {
                for (var x = bounds.xMin; x < bounds.xMax; x++)
                {
                    for (var y = bounds.yMin; y < bounds.yMax; y++)
                    {
                        var tileName = GetHighestTileName(x, y, tilemap);
                        if (tileName == "" || !_tileColors.ContainsKey(tileName)) continue;
                        var tileColor = _tileColors[tileName];
                        // Tile y is flipped into the column. Example: yMin = 0 and size.y = 10, so
                        // y = 0 lands in column 9 and y = 9 in column 0. Tile x minus xMin gives
                        // the row.
                        minimapTexture.SetPixel(bounds.size.y - 1 - y + bounds.yMin, x - bounds.xMin, tileColor);
                    }
                }
            }

            // Save texture to a specific path
            var bytes = minimapTexture.EncodeToPNG();
            // The path sits under Application.dataPath, so the image lands in the Resources/Maps
            // folder.
            var file = File.Create(Application.dataPath + "/Resources/Maps/multi.png");
            new BinaryWriter(file).Write(bytes);
            file.Close();
        }
    }
}
