namespace Fighting
{
    /// <summary>
    /// Enumeration of element that a spell can have in PepperMint game, it is also a type for each spell in the game.
    /// Each Element have different interactions with each other.
    /// </summary>
    public enum Element
    {
        /// <summary>
        /// Neutral is value 0, the default for an unset Element field.
        /// </summary>
        Neutral,
        Fire,
        Water,
        Earth,
        Thunder,
    }
}
