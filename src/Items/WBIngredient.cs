/*
 * One ingredient row in the workbench recipe panel. It shows the ingredient's sprite, its name and
 * an owned/required count, all looked up through the inventory.
 */
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Items {
    public class WBIngredient : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        private Image _img;
        private TextMeshProUGUI _name;
        private TextMeshProUGUI _amount;
        private Inventory _inventory;
        private Recipe _recipe;
        private Workbench _workbench;
        
        
        
        private void Awake() {
            _inventory = Tools.GetInventory();
        }

        /// <summary>
        /// Child lookups happen here, not in Awake, so the row needs ItemImage, ItemName and
        /// ItemAmount children when it is filled. The inventory is already set, because Awake runs
        /// on instantiation, before this call.
        /// </summary>
        public void SetIngredient(int Id, int Amount, Workbench workbench) {
            _img = transform.Find("ItemImage").GetComponent<Image>();
            _name = transform.Find("ItemName").GetComponent<TextMeshProUGUI>();
            _amount = transform.Find("ItemAmount").GetComponent<TextMeshProUGUI>();
            _img.sprite = _inventory.GetSprite(Id);
            _name.text = _inventory.GetName(Id);
            // Owned count first, then required: holding 3 of an ingredient that needs 5 shows 3/5.
            _amount.text = _inventory.GetAmount(Id).ToString() + "/" + Amount.ToString();
            _workbench = workbench;
        }
        
        public void OnPointerEnter(PointerEventData eventData) {
        }
        public void OnPointerExit(PointerEventData eventData) {
        }
    }
}
