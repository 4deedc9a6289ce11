/*
 * Recipe entry in the workshop list. It only records its recipe and, on a left click, makes that
 * recipe the shared selection.
 */
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Items {
    public class WSItem : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler {
        private Image _img;
        private TextMeshProUGUI _name;
        private Inventory _inventory;
        private Recipe _recipe;
        private Workshop _workshop;
        
        private void Awake() {
            _inventory = Tools.GetInventory();
        }
        
        /// <summary>
        /// Workshop builds the entry's visuals itself, so only the recipe and the owning workshop
        /// are kept here.
        /// </summary>
        public void SetRecipe(Recipe recipe, Workshop workshop) {
            _recipe = recipe;
            _workshop = workshop;
        }
        
        public void OnPointerEnter(PointerEventData eventData) {
        }
        public void OnPointerExit(PointerEventData eventData) {
        }
        
        public void OnPointerDown(PointerEventData eventData) {
            if (eventData.button == PointerEventData.InputButton.Left) {
                // Set before ShowRecipe runs, because ShowRecipe reads this static field to
                // rebuild the ingredient rows.
                Workshop._selectedRecipe = _recipe;
                _workshop.ShowRecipe();
            }
        }
    }
}
