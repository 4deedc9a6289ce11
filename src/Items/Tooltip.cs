using TMPro;
using UnityEngine;

namespace Items {
    /// <summary>
    /// Shows the name, tier and stats of the item under the pointer (children "Name", "Tier", "Stats").
    /// </summary>
    public class Tooltip : MonoBehaviour {
        public void GenerateTooltip(Item item) {
            gameObject.SetActive(true);
            transform.Find("Name").GetComponent<TextMeshProUGUI>().text = item.Name;
            transform.Find("Tier").GetComponent<TextMeshProUGUI>().text = "Tier " + item.Tier;
            transform.Find("Stats").GetComponent<TextMeshProUGUI>().text = item switch {
                Equipment equipment => equipment.BaseStats.ToString(),
                Consumable consumable => consumable.BaseStats.ToString(),
                _ => item.Description
            };
        }
    }
}
