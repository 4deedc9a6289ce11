namespace Items
{
    /// <summary>
    /// Enumeration of stuff type for each equipment in the game.
    ///
    /// Extrinsic type : the class of a given equipment
    /// </summary>
    public enum StuffType
    {
        /// <summary>
        /// The order differs from CraftType's Wand, Necklace, Robe; don't convert between them by
        /// integer value.
        /// </summary>
        Wand,
        Robe,
        Necklace,
    }
}
