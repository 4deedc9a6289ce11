using Fighting;
using UnityEngine;

namespace Items {
    /// <summary>
    /// A potion: using it restores its stats, up to the player's base values.
    /// </summary>
    public class Consumable : Item {
        public Stats BaseStats { get; }

        public Consumable(int id, string name, string description, char tier, Sprite icon, string stats)
            : base(id, name, description, tier, icon) {
            BaseStats = new Stats(stats);
        }
    }
}
