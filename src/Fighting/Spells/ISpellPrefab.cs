using Unity.Netcode;
using UnityEngine;

namespace Fighting.Spells
{
    /// <summary>
    /// ISpellPrefab reference a spell in Pepper Mint game.
    ///
    /// Spells can be :
    /// - Linear Projectile
    /// - Translation Projectile
    /// - Laser Attack
    /// - Zone Attack
    /// - Mine Attack
    /// - Buff Attack
    ///
    /// Each spell are constructed under 2 form :
    /// - A spell prefab, used to instantiate (or not) a spell in the game
    /// - A spell upgrade stats, used to change the spell behavior/efficiency as the player upgrade the corresponding spell
    /// 
    /// </summary>
    public interface ISpellPrefab
    {
        /// <summary>
        /// Both have setters, so implementers let the power and element be assigned after the spell
        /// object exists.
        /// </summary>
        public float Power { get; set; }
        public Element SpellElement { get; set; }
    }
}
