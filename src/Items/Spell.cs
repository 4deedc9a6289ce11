using Fighting;
using UnityEngine;

namespace Items {
    /// <summary>
    /// A spell the player can put on the spell bar; AccessPath is the Resources path of its prefab.
    /// </summary>
    public class Spell : Item {
        public Sprite SpellIcon => Icon;
        public int ManaCost { get; }
        public float Cooldown { get; }
        public int SpellTier { get; }
        public string AccessPath { get; }
        public SpellType spellType { get; }
        public Element SpellElement { get; }

        public Spell(int id, string name, string description, char tier, Sprite icon, int manaCost, float cooldown,
            int spellTier, string accessPath, SpellType spellType, Element spellElement)
            : base(id, name, description, tier, icon) {
            ManaCost = manaCost;
            Cooldown = cooldown;
            SpellTier = spellTier;
            AccessPath = accessPath;
            this.spellType = spellType;
            SpellElement = spellElement;
        }
    }
}
