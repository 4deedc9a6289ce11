/*
 * Runs timed crafting on a bench panel. Start loads the Workbench recipes into a scroll list and
 * subscribes to the building's onOpen so the panel refreshes. OpenGeode and Craft each spend
 * inventory items, take the first free slot and start a coroutine. The coroutine fills that slot's
 * progress bar, loots the result and frees the slot. UpdateDisplay refreshes the counter for item
 * 225 and redraws the recipe panel from the static selection that WBItem sets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Housing;
using TMPro;
using UI;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;

namespace Items {
    /// <summary>
    /// Crafting bench with three parallel slots. Each _freeSlots entry is true while its slot
    /// is free, and its index matches progressBars and _progressImages.
    /// </summary>
    public class Workbench : MonoBehaviour {
        private Inventory _inventory;
        private TextMeshProUGUI _geodeNumberText;
        private Building _workbenchBuilding;
        [SerializeField] private Slider[] progressBars;
        [SerializeField] private Image[] _progressImages;
        private Object _itemPrefab;

        /// <summary>
        /// There are three slots, so progressBars and _progressImages each need at least three
        /// entries.
        /// </summary>
        private bool[] _freeSlots = {true, true, true};
        private List<Recipe> _recipes;
        /// <summary>
        /// Static, so shared by every Workbench and set by WBItem clicks. While it is null,
        /// ShowRecipe does nothing.
        /// </summary>
        public static Recipe _selectedRecipe = null;
        private Transform _recipePanel;
        private Transform _ingredientsPanel;
        private Object _ingredientPrefab;



        // Start is called before the first frame update
        private void Start() {
            _inventory = FindObjectOfType<Inventory>();
            _geodeNumberText = transform.Find("Geode Number").GetComponent<TextMeshProUGUI>();
            
            _workbenchBuilding = GameObject.Find("Workbench").GetComponent<Building>();
            // Each toggle of the building's canvas refreshes the counter and the recipe panel.
            _workbenchBuilding.onOpen += UpdateDisplay;
            
            _itemPrefab = Resources.Load("Prefabs/UI/WorkbenchItem");
            _ingredientPrefab = Resources.Load("Prefabs/UI/WorkbenchIngredient");

            
            // The recipe panel stays hidden until ShowRecipe runs with a recipe selected.
            transform.Find("Recipe Panel").gameObject.SetActive(false);
            _recipePanel = transform.Find("Recipe Panel");
            _ingredientsPanel = _recipePanel.Find("Ingredients");

            _recipes = FindObjectOfType<RecipeDatabase>().Recipes.FindAll(r => r.BuildingType == BuildingType.Workbench);
            var scrollPanel = transform.Find("Scroll View").Find("Viewport").Find("Content");
            // The content width grows by 170 per recipe, so 4 recipes give a 680 by 170 area for
            // the horizontal list.
            scrollPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(170*_recipes.Count, 170);
            foreach (var recipe in _recipes) {
                var item = Instantiate(_itemPrefab, scrollPanel);
                item.GetComponent<WBItem>().SetRecipe(recipe, this);
            }
        }
        
        public void OpenGeode() {
            // Needs a free slot and at least one of item 225. IndexOf returns the lowest free
            // index, so slots {false, true, true} give 1.
            if (_freeSlots.Count(s => s) > 0 && _inventory.GetAmount(225) > 0) {
                var index = System.Array.IndexOf(_freeSlots, true);
                _inventory.Remove(225, 1);
                // StartCoroutine runs the coroutine up to its first yield, including its
                // UpdateDisplay, before returning. The slot is then marked busy within the same
                // call.
                StartCoroutine(CraftProgress(progressBars[index], index, 212, 10));
                _freeSlots[index] = false;
                _progressImages[index].sprite = _inventory.GetSprite(225);
                _progressImages[index].color = Color.white;
            }
            
        }
        
        /// <summary>
        /// Fills the bar linearly from 0 to maxValue over time seconds: 5 seconds into a 10-second
        /// craft with maxValue 1, it shows 0.5. SetValueWithoutNotify keeps the slider's
        /// onValueChanged from firing.
        /// </summary>
        private IEnumerator CraftProgress(Slider progressBar, int index, int result, int time) {
            UpdateDisplay();
            var startTime = Time.time;
            var progress = 0f;
            var endTime = startTime + time;
          
            while (Time.time < endTime)
            {
                progress = ((Time.time - startTime) / time) * progressBar.maxValue;
                progressBar.SetValueWithoutNotify(progress);
                yield return null;
            }
            
            if (result == 212) {
                // Result 212 means a random roll. Random.Range(0, 4) on ints returns 0 to 3, so
                // one of items 212 to 215 is looted.
                var geode = Random.Range(0, 4);
                _inventory.Loot(212 + geode);
            } else {
                _inventory.Loot(result);
            }
            progressBar.SetValueWithoutNotify(0f);
            UpdateDisplay();
            // Freeing the slot and clearing its image end the cycle, and from then on IndexOf can
            // return this index again.
            _freeSlots[index] = true;
            _progressImages[index].sprite = null;
            _progressImages[index].color = Color.clear;
        }

        public void Craft() {
            // Ingredients are taken when crafting starts, not when it ends. The item id and craft
            // time are read now, so changing the selection later does not alter this craft.
            if (_freeSlots.Count(s => s) > 0 && _selectedRecipe != null && _selectedRecipe.CanCraft(_inventory)) {
                _inventory.Remove(_selectedRecipe.Ingredients);
                UpdateDisplay();
                var index = System.Array.IndexOf(_freeSlots, true);
                StartCoroutine(CraftProgress(progressBars[index], index, _selectedRecipe.ItemId, _selectedRecipe.CraftTime));
                _freeSlots[index] = false;
                _progressImages[index].sprite = _inventory.GetSprite(_selectedRecipe.ItemId);
                _progressImages[index].color = Color.white;
            }
        }
        
        

        /// <summary>
        /// Called by WBItem clicks, by onOpen and at both ends of each craft.
        /// </summary>
        public void UpdateDisplay() {
            _geodeNumberText.text = _inventory.GetAmount(225).ToString();
            ShowRecipe();
        }
        
        public void ShowRecipe() {
            if(_selectedRecipe != null) {
                _recipePanel.gameObject.SetActive(true);
                _recipePanel.Find("Selected Item").GetComponent<Image>().sprite = _inventory.GetSprite(_selectedRecipe.ItemId);
                _recipePanel.Find("Item Name").GetComponent<TextMeshProUGUI>().text = _inventory.GetName(_selectedRecipe.ItemId);
                
                // Old rows are cleared before new ones are added. Destroy only takes effect at the
                // end of the frame, so both sets exist together for that frame.
                foreach(Transform child in _ingredientsPanel) {
                    Destroy(child.gameObject);
                }
                foreach(var (key, value) in _selectedRecipe.Ingredients) {
                    var item = Instantiate(_ingredientPrefab, _ingredientsPanel);
                    item.GetComponent<WBIngredient>().SetIngredient(key, value, this);
                }
            }
        }
    }
}
