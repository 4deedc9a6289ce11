using TMPro;
using UnityEngine;

namespace Items {
    /// <summary>
    /// The menu of a stack, opened by a right click: its name and count, and a favourite toggle (the
    /// button "Favorite", wired to ToggleFavorite).
    /// </summary>
    public class ItemMenu : MonoBehaviour {
        private Item _item;

        public void Open(Item item, int amount) {
            _item = item;
            gameObject.SetActive(true);
            transform.Find("Name").GetComponent<TextMeshProUGUI>().text = item.Name + " x" + Item.AmountToString(amount);
        }

        public void ToggleFavorite() {
            _item.isFavorite = !_item.isFavorite;
            gameObject.SetActive(false);
            Tools.GetInventory().Refresh();
        }
    }
}
