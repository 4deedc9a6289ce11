/*
 * Shows one spell slot: its sprite, its mana cost and a countdown of its cooldown. SpellBar writes
 * cd when a spell is cast and cdMax when spells are set. Update then counts cd down and fills the
 * image from empty toward full as the cooldown runs out. The pointer handlers do nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Fighting
{
    public class SpellIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        internal Image _img;
        internal TextMeshProUGUI _manaCost;
        private TextMeshProUGUI _cd;
        public int _index;
        public float cd, cdMax;

        void Awake()
        {
            _img = GetComponent<Image>();
            _manaCost = transform.Find("ManaCost").GetComponent<TextMeshProUGUI>();
            _cd = transform.Find("CD").GetComponent<TextMeshProUGUI>();
        }

        void Update()
        {
            if (cd > 0)
            {
                cd -= Time.deltaTime;
                // fait le sort s'assombrir s'il n'est pas prêt à servir
                _img.fillAmount = (cdMax - cd) / cdMax;

                // Below 0.1 seconds the label is cleared. Once cd reaches zero, Update stops
                // changing the image and leaves the fill at its last value.
                if (cd < 0.1)
                {
                    _cd.text = "";
                }
                else
                {
                    _cd.text = cd.ToString("F1") + "s";
                }
            }
        }

        //Associer les informations de l'items à l'icon qui l'affiche dans la ui
        public void SetIcon(Items.Spell spell)
        {
            _img.sprite = spell.SpellIcon;
            _manaCost.text = spell.ManaCost.ToString();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }
    }
}
