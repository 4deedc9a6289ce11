/*
 * Loads every item definition from a JSON text asset when it wakes and keeps them by id, so each
 * id maps to one shared Item instance. Each entry becomes the subclass its type field names, and
 * fields that type does not use are left at their defaults.
 */
using System.Collections.Generic;
using System.Linq;
using Fighting;
using Newtonsoft.Json;
using UnityEngine;

namespace Items {
    /// <summary>
    /// Every item, read from Resources/Data/items.json; the "type" of an entry tells its class.
    /// </summary>
    public class ItemDatabase : MonoBehaviour {
        private Dictionary<int, Item> _items;

        private class ItemData {
            public int id;
            public string type;
            public string name;
            public string description;
            public char tier;
            public string icon;
            public string stats;
            public StuffType stuffType;
            public int manaCost;
            public float cooldown;
            public int spellTier;
            public string accessPath;
            public SpellType spellType;
            public Element element;
            public string sceneName;
            public float[] tpTo;
        }

        private void Awake() {
            var data = JsonConvert.DeserializeObject<List<ItemData>>(Resources.Load<TextAsset>("Data/items").text);
            // ToDictionary throws if two entries share an id.
            _items = data.Select(ToItem).ToDictionary(item => item.Id);
        }

        private static Item ToItem(ItemData d) {
            var icon = Resources.Load<Sprite>(d.icon);
            // An unknown or missing type yields a plain Item; a BossTp entry needs three numbers
            // in tpTo.
            return d.type switch {
                "Equipment" => new Equipment(d.id, d.name, d.description, d.tier, icon, d.stuffType, d.stats),
                "Consumable" => new Consumable(d.id, d.name, d.description, d.tier, icon, d.stats),
                "Spell" => new Spell(d.id, d.name, d.description, d.tier, icon, d.manaCost, d.cooldown, d.spellTier,
                    d.accessPath, d.spellType, d.element),
                "BossTp" => new BossTpItem(d.id, d.name, d.description, d.tier, icon, d.sceneName,
                    new Vector3(d.tpTo[0], d.tpTo[1], d.tpTo[2])),
                _ => new Item(d.id, d.name, d.description, d.tier, icon)
            };
        }

        /// <summary>
        /// An id not in the data throws KeyNotFoundException.
        /// </summary>
        public Item GetItem(int id) => _items[id];

        /// <summary>
        /// Gives null when the id exists but is not a spell.
        /// </summary>
        public Spell GetSpell(int id) => GetItem(id) as Spell;
    }
}
