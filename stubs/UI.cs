// Stand-in for the Unity engine: Canvas, CanvasGroup, UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems and TextMeshPro's text. Not the engine's code.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public float fillAmount { get; set; } = 1;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Slider : MonoBehaviour
    {
        /// <summary>
        /// Unlike Unity's slider, which clamps a set value to minValue..maxValue, this stub stores
        /// any value as given.
        /// </summary>
        public float value { get; set; }
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public RectTransform fillRect { get; set; }

        /// <summary>
        /// Here this is a plain store as well, with none of the clamping Unity applies.
        /// </summary>
        public void SetValueWithoutNotify(float input) => value = input;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in _listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    // The host builds these and calls the handlers, as the event system would.
    public class PointerEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public GameObject pointerEnter { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
