/*
 * Inventory slot view. SetItem fills the icon, amount label, rarity tint and favorite marker, and
 * hovering drives the shared tooltip. A right click opens the item menu at the cursor. A left
 * click equips an item, drinks a consumable or uses a boss teleport item. Spells can also be
 * dragged: a copy is created on the scene canvas, follows the pointer, and equips the spell when
 * dropped on a SpellBar slot.
 */
using System;
using Entities;
using TMPro;
using UI;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = System.Object;
using Random = UnityEngine.Random;

namespace Items {
    public class UIItem : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IEndDragHandler, IDragHandler {
        private Image _img;
        private Image _rarity;
        private TextMeshProUGUI _textMesh;
        private Item _item;
        private int _amount;
        public Tooltip tooltip;
        public ItemMenu itemMenu;
        public Inventory inventory;
        public Canvas sceneCanvas;
        /// <summary>
        /// Clone that follows the pointer during a spell drag. It exists only between OnBeginDrag
        /// and OnEndDrag.
        /// </summary>
        private RectTransform dragObject;
        private Vector2 originalPosition;
        private Vector2 inventoryItemSize;

        private void Awake() {
            _img = GetComponent<Image>();
            _textMesh = GetComponentInChildren<TextMeshProUGUI>();
            _rarity = transform.Find("Rarity").GetComponent<Image>();
            sceneCanvas = GameObject.Find("SceneCanvas").GetComponent<Canvas>();
        }
    
    
        public void SetItem(Item item, int amount) {
            _item = item;
            _img.sprite = item.Icon;
            _amount = amount;
            // A stack of one shows no number, so the label is left empty.
            _textMesh.text = amount == 1 ? "" : Item.AmountToString(amount);
            _rarity.color = Item.TierToColor(item.Tier);
            transform.Find("Favorite").gameObject.SetActive(item.isFavorite);
        }

        public void OnPointerEnter(PointerEventData eventData) {
            // An empty slot, never filled by SetItem, shows no tooltip.
            if (_item == null) return;
            tooltip.GenerateTooltip(_item);
        }

        public void OnPointerExit(PointerEventData eventData) {
            tooltip.gameObject.SetActive(false);
        }
        
        public void OnPointerDown(PointerEventData eventData) {
            if (eventData.button == PointerEventData.InputButton.Right) {
                itemMenu.Open(_item, _amount);
                var mousePosition = Input.mousePosition;
                itemMenu.transform.position = new Vector3(mousePosition.x, mousePosition.y, 0);
            } else if (eventData.button == PointerEventData.InputButton.Left) {
                
                if (_item is Spell) {
                    // Stored so that a drag ending outside the spell bar can put the slot back.
                    originalPosition = transform.position;
                }

                if (_item is Equipment equipment) {
                    inventory.Equip(equipment);
                } else if (_item is Consumable consumable) {
                    inventory.ConsumePotion(consumable);
                } else if (_item is BossTpItem bossTpItem) {
                    // Works only inside the scene the item belongs to, and only for the host,
                    // because it teleports every Player object through a client RPC.
                    if (SceneManager.GetActiveScene().name != bossTpItem.SceneName) return;
                    if (!NetworkManager.Singleton.IsHost) {
                        Tools.DisplayMessage("Only the host can teleport everyone.", 5f);
                        return;
                    }
                    // The item is removed by its Id before the RPCs are sent.
                    inventory.Remove(bossTpItem.Id);
                    foreach (var player in FindObjectsOfType<Player>()) {
                        player.TeleportClientRpc(bossTpItem.TpTo);
                    }
                }   
            }
        }

        public void OnBeginDrag(PointerEventData eventData) {
            // Only spells can be dragged. The clone is a full copy of this slot, so it carries
            // this component as well.
            if (sceneCanvas is null || !(_item is Spell)) return;
            dragObject = Instantiate(gameObject, sceneCanvas.transform).GetComponent<RectTransform>();
            dragObject.position = transform.position;
            dragObject.SetAsLastSibling();
            inventoryItemSize = GetComponent<RectTransform>().sizeDelta;
            // Turning off raycasts on the clone makes pointerEnter at drop time point to what lies
            // under it, such as a SpellBar slot, instead of the clone.
            dragObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        public void OnEndDrag(PointerEventData eventData) {
            if (!(_item is Spell)) return;
            if (eventData.pointerEnter != null && eventData.pointerEnter.CompareTag("SpellBar")) {
                // The spell bar slot index comes from the SpellIcon on the drop target.
                inventory.Equip((Spell) _item, eventData.pointerEnter.GetComponent<Fighting.SpellIcon>()._index);
            } else {
                transform.position = originalPosition;
            }
            Destroy(dragObject.gameObject);
        }

        public void OnDrag(PointerEventData eventData) {
            if (dragObject == null) return;
            dragObject.position = eventData.position;
            // Each move also sets the clone back to the slot size recorded in OnBeginDrag.
            dragObject.sizeDelta = inventoryItemSize;
        }
    }
}
