/*
 * Ingredient row for the workshop recipe zone, filled with a sprite, a name and an owned/required
 * count through the inventory. Its hover handlers do nothing.
 */
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Items {
    public class WSIngredient : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        private Image _img;
        private TextMeshProUGUI _name;
        private TextMeshProUGUI _amount;
        private Inventory _inventory;
        private Recipe _recipe;
        private Workshop _workshop;
        
        
        private void Awake() {
            _inventory = Tools.GetInventory();
        }

        /// <summary>
        /// Needs Image, ItemName and Quantity children. The text reads owned/required, so holding 0
        /// of an ingredient that needs 2 shows 0/2.
        /// </summary>
        public void SetIngredient(int Id, int Amount, Workshop workshop) {
            _img = transform.Find("Image").GetComponent<Image>();
            _name = transform.Find("ItemName").GetComponent<TextMeshProUGUI>();
            _amount = transform.Find("Quantity").GetComponent<TextMeshProUGUI>();
            _img.sprite = _inventory.GetSprite(Id);
            _name.text = _inventory.GetName(Id);
            _amount.text = _inventory.GetAmount(Id).ToString() + "/" + Amount.ToString();
            _workshop = workshop;
        }
        
        public void OnPointerEnter(PointerEventData eventData) {
        }
        public void OnPointerExit(PointerEventData eventData) {
        }
    }
}
