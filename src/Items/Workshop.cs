/*
 * Start builds the workshop recipe list from the recipes that pass MeetsRequirements(10,
 * Workshop), and each entry shows the result item's name and icon. Clicking an entry makes WSItem
 * store its recipe in the static selection and call ShowRecipe, which rebuilds the ingredient
 * rows. The craft button removes the selected recipe's ingredients, loots the result at once and
 * redraws the rows.
 */
using System.Collections.Generic;
using Housing;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Items {
    public class Workshop : MonoBehaviour {
        private Inventory _inventory;
        private Building _workshopBuilding;
        public Transform Content;
        private Transform _recipeZone;
        public GameObject prefabOfItemChoice;
        public GameObject prefabOfIngredient;
        [SerializeField] private RecipeDatabase recipeDatabase;
        public ItemDatabase itemDatabase;

        private List<(GameObject, int)> _buttons;
        /// <summary>
        /// Static and shared across workshops, and null until an entry is clicked.
        /// </summary>
        public static Recipe _selectedRecipe = null;
        public GameObject craftButton;
        

        // Start is called before the first frame update
        private void Start() {
            _recipeZone = transform.Find("RecipeZone");
            _inventory = FindObjectOfType<Inventory>();
            _workshopBuilding = GameObject.Find("Workshop").GetComponent<Building>();
            
            // Craft is added as a listener here, once for each Start.
            craftButton.GetComponent<Button>().onClick.AddListener(Craft);
            
            var recipes = recipeDatabase.Recipes.FindAll(r => r.MeetsRequirements(10, BuildingType.Workshop)); 
            
            foreach (var recipe in recipes) {
                
                var item = itemDatabase.GetItem(recipe.ItemId);
                GameObject choice = Instantiate(prefabOfItemChoice, Content);
                Transform panel = choice.transform.Find("Panel");
                panel.GetComponentInChildren<TextMeshProUGUI>().text = item.Name;
                panel.Find("Image").GetComponent<Image>().sprite = item.Icon;

                // ShowRecipe is added as a listener here and is also called by
                // WSItem.OnPointerDown. Pointer down fires before the button's click, so the
                // selection is already set when this listener runs.
                choice.GetComponent<Button>().onClick.AddListener(ShowRecipe);
                choice.GetComponent<WSItem>().SetRecipe(recipe, this);
            }
        }

        public void ShowRecipe() {
            if(_selectedRecipe != null) {
                // delete whole recipeZone
                foreach(Transform child in _recipeZone) {
                    Destroy(child.gameObject);
                }
                // Instantiate every ingredient
                foreach(var (key, value) in _selectedRecipe.Ingredients) {
                    var item = Instantiate(prefabOfIngredient, _recipeZone);
                    item.GetComponent<WSIngredient>().SetIngredient(key, value, this);
                }
            }
        }
        
        public void Craft() {
            // Unlike the workbench, there is no timer or slot here: the result is looted at once.
            if(_selectedRecipe != null && _selectedRecipe.CanCraft(_inventory)) {
                _inventory.Remove(_selectedRecipe.Ingredients);
                _inventory.Loot(_selectedRecipe.ItemId);
                // Redrawn so that the owned counts in the rows reflect the ingredients just
                // removed.
                ShowRecipe();
            }
        }
    }
}
