using UnityEngine;

namespace Items {
    /// <summary>
    /// Anything that can lie in the inventory. Tier is a letter, from 'S' (best) to 'D'.
    /// </summary>
    public class Item {
        public int Id { get; }
        public string Name { get; }
        public string Description { get; }
        public char Tier { get; }
        public Sprite Icon { get; }
        public bool isFavorite;

        public Item(int id, string name, string description, char tier, Sprite icon) {
            Id = id;
            Name = name;
            Description = description;
            Tier = tier;
            Icon = icon;
        }

        /// <summary>
        /// The count shown on a stack, e.g. 25 gives "25" and 12500 gives "12k".
        /// </summary>
        public static string AmountToString(int amount) {
            return amount < 1000 ? amount.ToString() : amount / 1000 + "k";
        }

        /// <summary>
        /// The colour of the rarity frame of a tier.
        /// </summary>
        public static Color TierToColor(char tier) {
            return tier switch {
                'S' => new Color(1f, .75f, 0f),
                'A' => new Color(.65f, .2f, .9f),
                'B' => new Color(.2f, .45f, 1f),
                'C' => new Color(.2f, .8f, .3f),
                _ => new Color(.6f, .6f, .6f)
            };
        }
    }
}
