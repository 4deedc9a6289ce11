/*
 * Holds the player's item stacks, three equipment slots, five spell slots, xp, level, skill points
 * and stat upgrades, and persists them all as one JSON save. Start rebuilds everything from the
 * save through the item database, draws the UI slots and announces spells and equipment. Each
 * public change edits the stacks through the private Add and Take helpers and then calls Refresh
 * once, which redraws and rewrites the whole save. Listeners of OnEquipmentUpdate are told when
 * worn gear, upgrades or the initial load change the player's equipment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entities;
using Fighting;
using Newtonsoft.Json;
using UnityEngine;

namespace Items {
    /// <summary>
    /// The player's items, equipment, spell slots, level and skills. It draws its stacks into its UIItem
    /// slots, and saves itself after each change.
    /// </summary>
    public class Inventory : MonoBehaviour {
        private const string SaveFile = "inventory.json";

        public Player player;
        public event Action OnEquipmentUpdate;

        [SerializeField] private ItemDatabase itemDatabase;
        [SerializeField] private UIItem[] slots;
        [SerializeField] private Tooltip tooltip;
        [SerializeField] private ItemMenu itemMenu;

        private readonly List<(Item item, int amount)> _stacks = new List<(Item item, int amount)>();
        // One slot for each StuffType, in its order.
        private readonly Equipment[] _equipment = new Equipment[3];
        /// <summary>
        /// An empty spell slot is null and is saved as id -1.
        /// </summary>
        private readonly Spell[] _spells = new Spell[5];
        private readonly Upgrade _upgrade = new Upgrade();

        public IReadOnlyList<(Item item, int amount)> Stacks => _stacks;
        public IReadOnlyList<Spell> Spells => _spells;
        public int Xp { get; private set; }
        public int Level { get; private set; } = 1;
        public int SkillPoints { get; private set; }

        private void Start() {
            // A missing save falls back to a fresh InventorySave.
            var save = Saves.Save.LoadData<InventorySave>(SaveFile) ?? new InventorySave();
            foreach (var (id, amount, favorite) in JsonConvert.DeserializeObject<List<(int, int, bool)>>(save.items)) {
                var item = itemDatabase.GetItem(id);
                // GetItem returns the database's single instance for that id, so the favourite
                // flag set here is shared by every reference to the same id.
                item.isFavorite = favorite;
                _stacks.Add((item, amount));
            }

            var equipment = JsonConvert.DeserializeObject<List<(int id, int amount, bool favorite)>>(save.equipment);
            for (var i = 0; i < _equipment.Length; i++) {
                // Id -1 marks an empty equipment slot.
                if (equipment[i].id == -1) continue;
                _equipment[i] = (Equipment) itemDatabase.GetItem(equipment[i].id);
                _equipment[i].isFavorite = equipment[i].favorite;
            }

            var spellIds = JsonConvert.DeserializeObject<int[]>(save.spellIds);
            for (var i = 0; i < _spells.Length; i++) {
                _spells[i] = spellIds[i] == -1 ? null : itemDatabase.GetSpell(spellIds[i]);
            }

            Xp = save.xp;
            Level = save.level;
            SkillPoints = save.skillPoints;
            _upgrade.Load(save.skills);

            // Drawing and the events run after loading so listeners see the restored state.
            Draw();
            FindObjectOfType<SpellBar>().SetSpells(_spells);
            OnEquipmentUpdate?.Invoke();
        }

        /// <summary>
        /// Redraws the slots and saves.
        /// </summary>
        public void Refresh() {
            Draw();
            // Equipment is saved as (id, amount, favourite) triples like the stacks, with -1, 0
            // and false for an empty slot, so Start can read both with the same tuple shape.
            Saves.Save.SaveData(new InventorySave {
                items = JsonConvert.SerializeObject(_stacks.Select(s => (s.item.Id, s.amount, s.item.isFavorite))),
                equipment = JsonConvert.SerializeObject(_equipment.Select(e => (e?.Id ?? -1, e == null ? 0 : 1, e?.isFavorite ?? false))),
                xp = Xp,
                level = Level,
                skillPoints = SkillPoints,
                skills = _upgrade.Save(),
                spellIds = JsonConvert.SerializeObject(_spells.Select(s => s?.Id ?? -1))
            }, SaveFile);
        }

        private void Draw() {
            for (var i = 0; i < slots.Length; i++) {
                // Slots past the last stack are hidden, and stacks past the last slot are not
                // drawn.
                slots[i].gameObject.SetActive(i < _stacks.Count);
                if (i >= _stacks.Count) continue;
                slots[i].tooltip = tooltip;
                slots[i].itemMenu = itemMenu;
                slots[i].inventory = this;
                slots[i].SetItem(_stacks[i].item, _stacks[i].amount);
            }
        }

        public IEnumerable<Equipment> GetEquipments() {
            // Yields the three worn slots, nulls included, followed by the upgrade's equipment.
            return _equipment.Append(_upgrade.GetEquipment());
        }

        public void Loot(int id) => Loot(id, 1);

        public void Loot(int id, int amount) {
            Add(id, amount);
            Refresh();
        }

        public void Loot(List<(int, int)> items) {
            // All items are added before a single redraw and save.
            foreach (var (id, amount) in items) Add(id, amount);
            Refresh();
        }

        public void Remove(int id) => Remove(id, 1);

        public void Remove(int id, int amount) {
            Take(id, amount);
            Refresh();
        }

        public void Remove(List<(int, int)> items) {
            foreach (var (id, amount) in items) Take(id, amount);
            Refresh();
        }

        // Changes the stacks only; the public methods redraw and save once.
        private void Add(int id, int amount) {
            // Items merge into the first stack with the same id; a new id starts a new stack at
            // the end.
            var index = _stacks.FindIndex(s => s.item.Id == id);
            if (index == -1) _stacks.Add((itemDatabase.GetItem(id), amount));
            else _stacks[index] = (_stacks[index].item, _stacks[index].amount + amount);
        }

        private void Take(int id, int amount) {
            var index = _stacks.FindIndex(s => s.item.Id == id);
            if (index == -1) return;
            // Taking as many as the stack holds, or more, removes the whole stack; an id not held
            // is ignored.
            if (_stacks[index].amount <= amount) _stacks.RemoveAt(index);
            else _stacks[index] = (_stacks[index].item, _stacks[index].amount - amount);
        }

        /// <summary>
        /// Sums over all stacks with the id, giving 0 when none is held.
        /// </summary>
        public int GetAmount(int id) => _stacks.Where(s => s.item.Id == id).Sum(s => s.amount);

        public bool Contains(Item item) => GetAmount(item.Id) > 0;

        public Sprite GetSprite(int id) => itemDatabase.GetItem(id).Icon;

        public string GetName(int id) => itemDatabase.GetItem(id).Name;

        /// <summary>
        /// Wears the equipment in the slot of its StuffType; what was there goes back to the stacks.
        /// </summary>
        public void Equip(Equipment equipment) {
            // The StuffType's numeric value is the slot index, so it must fall within the three
            // slots.
            var slot = (int) equipment.StuffType;
            var worn = _equipment[slot];
            _equipment[slot] = equipment;
            Take(equipment.Id, 1);
            if (worn != null) Add(worn.Id, 1);
            Refresh();
            OnEquipmentUpdate?.Invoke();
        }

        public void Equip(Spell spell, int slot) {
            _spells[slot] = spell;
            FindObjectOfType<SpellBar>().SetSpells(_spells);
            Refresh();
        }

        /// <summary>
        /// Restores the potion's stats, up to the player's base values, and uses one potion.
        /// </summary>
        public void ConsumePotion(Consumable potion) {
            foreach (var (stat, value) in potion.BaseStats.Flatten(player.BaseStats)) {
                // Each restored stat is clamped to its base value: with 80 of 100 hp, a +50 potion
                // leaves 100.
                player.SetStat(stat, Mathf.Min(player.CurrentStats[stat] + value, player.BaseStats[stat]));
            }

            Remove(potion.Id);
        }

        /// <summary>
        /// Each level takes 100 xp times the level, and gives a skill point.
        /// </summary>
        public void GainXp(int amount) {
            Xp += amount;
            // Several levels can pass in one gain: from level 1 with 0 xp, gaining 350 spends 100
            // then 200, ending at level 3 with 50 xp and 2 more skill points.
            while (Xp >= 100 * Level) {
                Xp -= 100 * Level;
                Level++;
                SkillPoints++;
            }

            Refresh();
        }

        /// <summary>
        /// Buys an upgrade of the stat with skill points, for the skill buttons.
        /// </summary>
        public void UpgradeStat(string stat) {
            var cost = _upgrade.GetCost(stat);
            // Without enough points nothing changes and nothing is saved.
            if (SkillPoints < cost) return;
            SkillPoints -= cost;
            _upgrade.UpgradeStat(stat);
            OnEquipmentUpdate?.Invoke();
            Refresh();
        }
    }
}
