namespace Items
{
    /// <summary>
    /// Enumeration of craft class type for each equipment and craftable object in the game.
    ///
    /// Extrinsic type : the class of a given craft
    /// </summary>
    public enum CraftType
    {
        /// <summary>
        /// Unity stores enum fields as integers; inserting or reordering values changes saved
        /// assets.
        /// </summary>
        Wand,
        Necklace,
        Robe,
        Potion,
        Gem,
        Pearl,
        Orb,
        Rune,
        BossTp
    }
}
