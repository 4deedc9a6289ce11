/*
 * Clickable recipe entry in the workbench list. Hovering toggles the Select highlight. A left
 * click stores this recipe as the selection shared by every bench and refreshes the bench display.
 */
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Items {
    public class WBItem : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler {
        private Image _img;
        private Image _selectImg;
        private TextMeshProUGUI _name;
        private Inventory _inventory;
        private Recipe _recipe;
        private Workbench _workbench;
        
        
        
        private void Awake() {
            _inventory = Tools.GetInventory();
            _selectImg = transform.Find("Select").GetComponent<Image>();
            // The highlight starts hidden and shows only while the pointer is over the entry.
            _selectImg.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Called by Workbench right after instantiation. The icon and name are looked up by the
        /// recipe's result item id.
        /// </summary>
        public void SetRecipe(Recipe recipe, Workbench workbench) {
            _recipe = recipe;
            
            _img = transform.Find("ItemImage").GetComponent<Image>();
            _name = transform.Find("ItemName").GetComponent<TextMeshProUGUI>();
            _img.sprite = _inventory.GetSprite(recipe.ItemId);
            _name.text = _inventory.GetName(recipe.ItemId);
            _workbench = workbench;
        }
        
        public void OnPointerEnter(PointerEventData eventData) {
            _selectImg.gameObject.SetActive(true);
        }
        public void OnPointerExit(PointerEventData eventData) {
            _selectImg.gameObject.SetActive(false);
        }
        
        public void OnPointerDown(PointerEventData eventData) {
            if (eventData.button == PointerEventData.InputButton.Left) {
                // The selection is static, so it is shared by every Workbench and lasts after this
                // entry is destroyed. UpdateDisplay then redraws the recipe panel from it.
                Workbench._selectedRecipe = _recipe;
                _workbench.UpdateDisplay();
            }
        }
    }
}
