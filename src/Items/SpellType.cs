namespace Items
{
    /// <summary>
    /// Enumeration of spell type that a spell can have in PepperMint game.
    ///
    /// Spell can be :
    /// - Linear Projectile
    /// - Translation Projectile
    /// - Laser Attack
    /// - Zone Attack
    /// - Mine Attack
    /// - Buff Attack
    ///
    /// Intrinsic type : the fundamental class of the spell
    /// </summary>
    public enum SpellType
    {
        /// <summary>
        /// Player.CastSpell picks an attack animation for each of these values; a new value needs a
        /// case there.
        /// </summary>
        Projectile,
        Laser,
        Zone,
        TranslationProjectile,
        Effect,
        Mine,
    }
}
