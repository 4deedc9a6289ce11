using Entities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// The local player's hp and mp bars (children "HP" and "MP", each a Slider with a "Text" child).
    /// </summary>
    public class StatBars : MonoBehaviour
    {
        private Player _player;

        public void SetPlayer(Player player)
        {
            _player = player;
            _player.OnStatsChange += UpdateBars;
        }

        private void UpdateBars()
        {
            UpdateBar("HP", "hp");
            UpdateBar("MP", "mp");
        }

        private void UpdateBar(string barName, string stat)
        {
            Transform bar = transform.Find(barName);
            float current = _player.CurrentStats[stat];
            float max = _player.BaseStats[stat];
            bar.GetComponent<Slider>().value = current / max;
            bar.Find("Text").GetComponent<TextMeshProUGUI>().text =
                Mathf.FloorToInt(current) + " / " + Mathf.FloorToInt(max);
        }
    }
}
