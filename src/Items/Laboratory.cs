/*
 * Builds a crafting panel for the laboratory. On Start it lists every recipe that passes
 * MeetsRequirements with the value 100 for a Laboratory building, adding one button per spell to
 * one of three content areas by spell tier. Each button gets its recipe through LabItem.SetRecipe
 * and, when clicked, calls ShowRecipe, which reads the static _selectedRecipe to fill the detail
 * panel and rebuild the ingredient icons. Craft spends the ingredients through the Inventory, adds
 * the result and refreshes the display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Housing;
using Newtonsoft.Json.Linq;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Items {
    public class Laboratory : MonoBehaviour {
        private Inventory _inventory;
        private Building _laboratoryBuilding;
        public Transform Content1;
        public Transform Content2;
        public Transform Content3;
        private Transform _recipeZone;
        public GameObject prefabOfItemChoice;
        public GameObject prefabOfIngredient;

        [SerializeField]
        private RecipeDatabase recipeDatabase;

        public ItemDatabase itemDatabase;

        /**
         * Store the buttons
         */
        private List<(GameObject button, int itemId)> _buttons;
        
        /// <summary>
        /// Static, so one selection is shared by every Laboratory instance; ShowRecipe and Craft do
        /// nothing while it is null.
        /// </summary>
        public static Recipe _selectedRecipe;
        public GameObject craftButton;
        // Start is called before the first frame update
        void Start() {
            // Hides the detail image until a recipe has been chosen.
            if (_selectedRecipe == null) this.transform.Find("Selected Item").gameObject.SetActive(false);
            _recipeZone = this.transform.Find("RecipeZone");
            _inventory = UnityEngine.Object.FindObjectOfType<Inventory>();
            _laboratoryBuilding = GameObject.Find("Laboratory").GetComponent<Building>();
            
            
            craftButton.GetComponent<Button>().onClick.AddListener(Craft);
            //create list of recipes
            var recipes = recipeDatabase.Recipes.FindAll(r => r.MeetsRequirements(100, BuildingType.Laboratory));
            foreach (Recipe r in recipes) {
                //get the item
                Spell itemToChoose = itemDatabase.GetSpell(r.ItemId);

                GameObject newButton;
                // Tier 2 goes to Content2 and tier 3 to Content3; any other tier, such as 1 or 0,
                // falls through to Content1.
                if (itemToChoose.SpellTier == 2)
                    newButton = Instantiate(prefabOfItemChoice, Content2);
                else if (itemToChoose.SpellTier == 3)
                    newButton = Instantiate(prefabOfItemChoice, Content3);
                else
                    newButton = Instantiate(prefabOfItemChoice, Content1);
                //display it's icon&name

                Transform panel = newButton.transform.Find("Panel");

                panel.GetComponentInChildren<TextMeshProUGUI>().text = itemToChoose.Name;
                panel.Find("Image").GetComponent<Image>().sprite = itemToChoose.Icon;
                //add onclick function
                newButton.GetComponent<Button>().onClick.AddListener(ShowRecipe);
                newButton.GetComponent<LabItem>().SetRecipe(r, this);
            }
        }
        
        public void ShowRecipe() {
            if (_selectedRecipe != null) {
                this.transform.Find("Selected Item").gameObject.SetActive(true);
                this.transform.Find("Selected Item").GetComponent<Image>().sprite = _inventory.GetSprite(_selectedRecipe.ItemId);
                this.transform.Find("Item Name").GetComponent<TextMeshProUGUI>().text = _inventory.GetName(_selectedRecipe.ItemId);
                int tier = itemDatabase.GetSpell(_selectedRecipe.ItemId).SpellTier;
                this.transform.Find("Item Tier").GetComponent<TextMeshProUGUI>().text = "Tier " + tier;
                
                // Clears the icons of the previously shown recipe so they do not pile up when
                // switching; Unity's Destroy removes them only at the end of the frame.
                foreach (Transform child in _recipeZone) {
                    Destroy(child.gameObject);
                }

                // Each ingredient is an id and quantity pair, shown as one icon.
                foreach (var (id, qty) in _selectedRecipe.Ingredients) {
                    var itemIcon = Instantiate(prefabOfIngredient, _recipeZone);
                    itemIcon.GetComponent<LabIngredient>().SetIngredient(id, qty, this);
                }
            }
        }

        public void Craft() {
            if (_selectedRecipe != null && _selectedRecipe.CanCraft(_inventory)) {
                // Ingredients are taken first; if the inventory already holds the crafted item,
                // the same ingredients are given back, and the item is looted in either case.
                _inventory.Remove(_selectedRecipe.Ingredients);
                if (_inventory.Contains(itemDatabase.GetItem(_selectedRecipe.ItemId)))
                    _inventory.Loot(_selectedRecipe.Ingredients);// refund all ingredients
                _inventory.Loot(_selectedRecipe.ItemId);
                // Redraws the panel after the inventory change.
                ShowRecipe();
            }
        }
        
    }

    
}
