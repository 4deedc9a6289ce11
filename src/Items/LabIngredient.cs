/*
 * Shows one ingredient row in the laboratory UI. Awake fetches the shared inventory, and
 * SetIngredient then finds the child Image, ItemName and Quantity components and fills them with
 * the item's sprite, name and a held/required count. The pointer enter and exit handlers do
 * nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Items
{
    public class LabIngredient : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Image _img;
        private TextMeshProUGUI _name;
        private TextMeshProUGUI _amount;

        private Inventory _inventory;
        private Recipe _recipe;

        private Laboratory _laboratory;


        void Awake()
        {
            _inventory = Tools.GetInventory();
        }

        public void SetIngredient(int Id, int Amount, Laboratory laboratory)
        {
            // Children are looked up on every call. If a child is missing, Find returns null and
            // GetComponent throws.
            _img = transform.Find("Image").GetComponent<Image>();
            _name = transform.Find("ItemName").GetComponent<TextMeshProUGUI>();
            _amount = transform.Find("Quantity").GetComponent<TextMeshProUGUI>();

            // Relies on _inventory being set in Awake, so this must run after Awake.
            _img.sprite = _inventory.GetSprite(Id);
            _name.text = _inventory.GetName(Id);
            // For example, holding 3 of an item when 5 are required shows "3/5".
            _amount.text = _inventory.GetAmount(Id) + "/" + Amount;
            _laboratory = laboratory;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
