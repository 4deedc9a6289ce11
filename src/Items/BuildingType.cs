namespace Items
{
    /// <summary>
    /// Enumeration of craft class type for each building in the game.
    ///
    /// Extrinsic type : the class of a given craft
    /// </summary>
    public enum BuildingType
    {
        /// <summary>
        /// Laboratory is value 0, the default for an unset field.
        /// </summary>
        Laboratory,
        Workshop,
        Workbench,
    }
}
