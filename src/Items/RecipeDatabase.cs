/*
 * Loads the recipe list from a JSON text asset on wake, so Recipes stays null until this object's
 * Awake has run.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Items {
    /// <summary>
    /// Every recipe, read from Resources/Data/recipes.json.
    /// </summary>
    public class RecipeDatabase : MonoBehaviour {
        public List<Recipe> Recipes { get; private set; }

        private void Awake() {
            Recipes = JsonConvert.DeserializeObject<List<Recipe>>(Resources.Load<TextAsset>("Data/recipes").text);
        }
    }
}
