/*
 * Keeps an entity's floating name and health bar on screen and a matching dot on the map.
 * SetEntity must come first, since it binds the entity, camera, UI parts and health subscription.
 * SetFriendly and SetAsLocalPlayer restyle afterwards, and Destroy unsubscribes and removes both
 * the dot and the panel.
 */
using Entities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Health = Entities.Temporals.Health;

namespace UI.Fighting
{
    public class EntityInfo : MonoBehaviour
    {
        private Entity _entity;
        private Slider _hpSlider;
        private Image _mapDot;

        private Camera _camera;

        public void SetEntity(Entity entity, Camera cam)
        {
            this._entity = entity;
            this._mapDot = Instantiate(Tools.GetMapDotPrefab(), Tools.GetMapDotContainer().transform).GetComponent<Image>();

            var nameText = transform.Find("Name").GetComponent<TextMeshProUGUI>();
            _hpSlider = transform.Find("Health bar").GetComponent<Slider>();

            nameText.text = entity.entityName;

            _entity.OnStatsChange += UpdateHp;

            _camera = cam;
        }

        public void SetFriendly()
        {
            _hpSlider.fillRect.GetComponent<Image>().color = new Color32(22, 166, 40, 255);
            _hpSlider.transform.Find("Background").GetComponent<Image>().color = new Color32(41, 97, 48, 255);
            this._mapDot.color = new Color32(22, 166, 40, 255);
            this._mapDot.rectTransform.localScale = new Vector3(3, 3, 3);
            this._mapDot.gameObject.name = "Friendly dot";
        }

        public void SetAsLocalPlayer()
        {
            _hpSlider.gameObject.SetActive(false);

            // The local player's panel shows no bar, so health changes stop updating it.
            _entity.OnStatsChange -= UpdateHp;
            this._mapDot.color = new Color32(27, 56, 142, 255);
            this._mapDot.rectTransform.localScale = new Vector3(3, 3, 3);
            this._mapDot.gameObject.name = "Local player dot";
        }

        /// <summary>
        /// The calls with an argument inside resolve to Object.Destroy, not to this method.
        /// </summary>
        public void Destroy()
        {
            _entity.OnStatsChange -= UpdateHp;
            Destroy(_mapDot.gameObject);
            Destroy(gameObject);
        }

        private void UpdateHp()
        {
            // Fills the bar with the health fraction: 30 of 120 gives 0.25.
            _hpSlider.value = _entity.health.Value / _entity.maxHealth.Value;
        }

        private void LateUpdate()
        {
            if (_entity is null || _camera is null)
                return;

            var mapBounds = Tools.GetMapBounds();
            var pos = Movement.Positions.WorldToIso(_entity.FeetPosition);

            // The iso position is offset by the map bounds, with yMin added to x and xMin
            // subtracted from y.
            this._mapDot.rectTransform.localPosition = new Vector3(pos.x + mapBounds.yMin, pos.y - mapBounds.xMin);

            // A quarter of the entity's height above its pivot.
            var positionAbove = _entity.transform.position + Vector3.up * _entity.height / 4;
            var screenPos = _camera.WorldToScreenPoint(positionAbove);

            // Very large screen coordinates are ignored, leaving the panel where it was.
            if (screenPos.magnitude > 100000) return;

            transform.position = screenPos;
        }
    }
}
