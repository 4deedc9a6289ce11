using Fighting;
using UnityEngine;

namespace Items {
    /// <summary>
    /// Gear worn in the slot of its StuffType; its stats are added to the player's.
    /// </summary>
    public class Equipment : Item {
        public StuffType StuffType { get; }
        public Stats BaseStats { get; }

        public Equipment(int id, string name, string description, char tier, Sprite icon, StuffType stuffType,
            string stats) : base(id, name, description, tier, icon) {
            StuffType = stuffType;
            BaseStats = new Stats(stats);
        }
    }
}
