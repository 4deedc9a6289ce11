/*
 * Makes a clickable recipe entry in the laboratory list. SetRecipe stores the recipe and its
 * owning Laboratory. A left press publishes that recipe through the static
 * Laboratory._selectedRecipe and then calls ShowRecipe. The hover handlers do nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Items
{
    public class LabItem : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private Image _img;
        private TextMeshProUGUI _name;

        private Inventory _inventory;
        private Recipe _recipe;

        private Laboratory _laboratory;


        void Awake()
        {
            _inventory = Tools.GetInventory();
        }

        /// <summary>
        /// Must be called before any click, or _laboratory stays null when OnPointerDown uses it.
        /// </summary>
        public void SetRecipe(Recipe recipe, Laboratory laboratory)
        {
            _recipe = recipe;
            _laboratory = laboratory;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                // The selection is assigned before ShowRecipe, so that call runs with this recipe
                // already selected. Other mouse buttons are ignored.
                Laboratory._selectedRecipe = _recipe;
                _laboratory.ShowRecipe();
            }
        }
    }
}
