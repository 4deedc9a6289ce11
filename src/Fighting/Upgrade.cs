/*
 * Tracks how many times each stat has been upgraded, with each level worth 5 percent. The counts
 * are turned into display text, an upgrade cost, a summary Equipment, and a "key=value" save
 * string that Load parses back.
 */
using System.Collections.Generic;
using System.Linq;
using Items;
using UnityEngine;

namespace Fighting
{
    public class Upgrade
    {
        private const float StatPerUpgrade = 5;
        private Dictionary<string, int> _upgrades = new();

        public Equipment GetEquipment()
        {
            return new Equipment(-1, "Player skills", "This is for the devs", 'S', null, StuffType.Robe,
                string.Join(", ", _upgrades.Select((el) => $"{el.Key} +{el.Value * StatPerUpgrade}%")));
        }

        public void UpgradeStat(string stat)
        {
            // TryAdd seeds a stat at 0 on its first upgrade, so the increment also works for new
            // stats.
            _upgrades.TryAdd(stat, 0);
            _upgrades[stat] = _upgrades[stat] + 1;
        }

        public void ResetAll()
        {
            _upgrades = new Dictionary<string, int>();
        }

        public string GetStatString(string key)
        {
            string name;
            switch (key)
            {
                case "power":
                    name = "Power";
                    break;
                case "hp":
                    name = "Health";
                    break;
                case "spd":
                    name = "Speed";
                    break;
                case "mp":
                    name = "Mana";
                    break;
                default:
                    name = "Unknown stat";
                    break;
            }

            return $"{name}: +{(_upgrades.TryGetValue(key, out var value) ? value : 0) * StatPerUpgrade}%";
        }

        public int GetCost(string stat)
        {
            // Cost rises by 1 every five levels through integer division: levels 0 to 4 cost 1,
            // and levels 5 to 9 cost 2.
            return !_upgrades.ContainsKey(stat) ? 1 : 1 + _upgrades[stat] / 5;
        }

        public string Save()
        {
            return string.Join(", ", _upgrades.Select(el => $"{el.Key}={el.Value}"));
        }

        public void Load(string data)
        {
            // Empty data leaves the current upgrades untouched; any other data replaces them.
            // Entries must follow the ", " and "=" format that Save writes, or int.Parse or the
            // index access throws.
            if (data == "") return;
            _upgrades = new Dictionary<string, int>();
            string[] lines = data.Split(", ");
            foreach (var el in lines)
            {
                string[] keyValue = el.Split('=');
                _upgrades[keyValue[0]] = int.Parse(keyValue[1]);
            }
        }
    }
}
