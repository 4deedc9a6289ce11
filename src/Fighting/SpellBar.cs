/*
 * Drives the local player's spell bar. Each frame it reads five spell keys. For an equipped spell
 * that is ready, it spends mana, asks the player to cast it, and starts both the slot's own
 * cooldown and a shared global cooldown. SetSpells fills the five SpellIcon slots found under the
 * second child of the SpellBar object. Cooldowns have a floor of 0.5 seconds, and a laser blocks
 * every slot for its duration plus 0.5 seconds.
 */
using Entities;
using Items;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Fighting
{
    public class SpellBar : MonoBehaviour
    {
        public Player player;
        /// <summary>
        /// Slot i holds the icon for spell key i + 1; both arrays are indexed 0 to 4.
        /// </summary>
        private SpellIcon[] _slots = new SpellIcon[5];
        private Spell[] _equipedSpells = new Spell[5];
        private Spell _selectedSpell;
        private float _globalCd;

        private GameObject _spellBar;
        private Sprite _noSpellImg;

        /// <summary>
        /// Holds the spell from the latest key press that found an equipped slot, even if that cast
        /// then failed a cooldown or mana check.
        /// </summary>
        public Element SelectedElement => _selectedSpell.SpellElement;

        // Start is called before the first frame update
        void Start()
        {
            _noSpellImg = Resources.Load<Sprite>("Items/no_spell_equiped");
            player = FindObjectOfType<Player>();
            _spellBar = GameObject.Find("SpellBar");

            Transform slotsTransform = _spellBar.transform.GetChild(1);

            for (var i = 0; i < 5; i++)
            {
                _slots[i] = slotsTransform.GetChild(i).gameObject.GetComponent<SpellIcon>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Check input key pour générer les sorts
            if (Input.GetKeyDown(CustomInputManager.spell1Key))
            {
                CastSpell(0);
            }

            if (Input.GetKeyDown(CustomInputManager.spell2Key))
            {
                CastSpell(1);
            }

            if (Input.GetKeyDown(CustomInputManager.spell3Key))
            {
                CastSpell(2);
            }

            if (Input.GetKeyDown(CustomInputManager.spell4Key))
            {
                CastSpell(3);
            }

            if (Input.GetKeyDown(CustomInputManager.spell5Key))
            {
                CastSpell(4);
            }

            // The global cooldown counts down here, while each slot's own cooldown counts down in
            // its SpellIcon.
            if (_globalCd > 0)
            {
                _globalCd -= Time.deltaTime;
            }
        }

        //Gérer l'affichage des sorts dans la barre de spell
        public void SetSpells(Spell[] spells)
        {
            // The array is kept by reference and needs at least five entries. An empty entry shows
            // the placeholder sprite and no mana cost.
            _equipedSpells = spells;
            for (var i = 0; i < 5; i++)
            {
                SpellIcon icon = _slots[i].GetComponent<SpellIcon>();
                if (_equipedSpells[i] == null)
                {
                    icon._img.sprite = _noSpellImg;
                    icon._manaCost.text = "";
                }
                else
                {
                    icon.SetIcon(_equipedSpells[i]);

                    icon._index = i;
                    // cdMax is the fill divisor in SpellIcon. It gets the same 0.5 second floor
                    // that CastSpell applies to cd.
                    icon.cdMax = _equipedSpells[i].Cooldown;

                    if (icon.cdMax < 0.5f)
                    {
                        icon.cdMax = 0.5f;
                    }
                }
            }
        }

        //Lancer le sort associé à la touche de l'utilisateur
        private void CastSpell(int spellInput)
        {
            if (player == null || Tools.IsSolo) return;

            if (_equipedSpells[spellInput] == null) return;

            _selectedSpell = _equipedSpells[spellInput];

            if (_slots[spellInput].cd > 0) return;
            if (_globalCd > 0) return;

            if (player.CurrentStats["mp"] < _selectedSpell.ManaCost) return;

            // Mana is checked and taken here, before the cast request goes to Player.CastSpell,
            // and StatChange is called after the change.
            player.CurrentStats["mp"] -= _selectedSpell.ManaCost;

            player.StatChange();

            player.CastSpell(_selectedSpell.AccessPath, _selectedSpell.spellType, _selectedSpell.SpellTier,
                _selectedSpell.SpellElement);

            _slots[spellInput].cd = _selectedSpell.Cooldown;

            if (_selectedSpell.Cooldown < 0.5f)
            {
                _slots[spellInput].cd = 0.5f;
            }

            if (_selectedSpell.spellType == SpellType.Laser)
            {
                // The laser prefab is loaded from the spell's resource path to read its duration.
                // For example, a 3 second laser gives a global cooldown of 3.5 seconds, and any
                // other spell gives 0.5 seconds.
                _globalCd = Resources.Load<GameObject>(_selectedSpell.AccessPath).GetComponent<Laser>().duration;
            }
            else
            {
                _globalCd = 0;
            }

            _globalCd += 0.5f;
        }
    }
}
