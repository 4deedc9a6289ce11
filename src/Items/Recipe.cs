using System.Collections.Generic;
using System.Linq;

namespace Items {
    /// <summary>
    /// How a building makes ItemId from its ingredients, as (id, amount) pairs.
    /// </summary>
    public class Recipe {
        public int ItemId { get; set; }
        public List<(int id, int amount)> Ingredients { get; set; } = new List<(int id, int amount)>();
        public BuildingType BuildingType { get; set; }
        /// <summary>
        /// Seconds a Workbench craft takes.
        /// </summary>
        public int CraftTime { get; set; }
        public int Level { get; set; }

        public bool MeetsRequirements(int level, BuildingType type) {
            return BuildingType == type && Level <= level;
        }

        public bool CanCraft(Inventory inventory) {
            return Ingredients.All(ingredient => inventory.GetAmount(ingredient.id) >= ingredient.amount);
        }
    }
}
