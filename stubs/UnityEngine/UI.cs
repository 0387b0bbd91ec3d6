// A plain stand-in for Unity's UI, event system and TextMeshPro, written for this game: not Unity's
// code. No renderer and no layout; the raycaster hit-tests image rects for real.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool raycastTarget = true;

        /// <summary>
        /// Whether the rect, its size around its position, holds the point.
        /// </summary>
        internal bool Holds(Vector2 point)
        {
            Vector2 tmpSize = ((RectTransform)transform).sizeDelta;
            return Math.Abs(point.x - transform.position.x) <= tmpSize.x / 2 && Math.Abs(point.y - transform.position.y) <= tmpSize.y / 2;
        }
    }

    public class Button : Component
    {
        public bool interactable = true;

        /// <summary>
        /// Listeners added at run time; a clone of the button gets none.
        /// </summary>
        [NonSerialized]
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public Image image => GetComponent<Image>();

        /// <summary>
        /// A click does nothing unless the button is active in the hierarchy and interactable.
        /// </summary>
        public void OnPointerClick(EventSystems.PointerEventData eventData)
        {
            if (gameObject.activeInHierarchy && interactable)
            {
                onClick.Invoke();
            }
        }

        public class ButtonClickedEvent
        {
            private readonly List<Action> m_Calls = new List<Action>();

            public void AddListener(Action call) => m_Calls.Add(call);

            public void Invoke()
            {
                foreach (Action call in m_Calls.ToArray())
                {
                    PlayerLoop.Call(call);
                }
            }
        }
    }

    public class Slider : Component
    {
        private float m_Value;
        public RectTransform fillRect;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Math.Clamp(value, 0f, 1f); }
        }
    }

    public class ScrollRect : Component
    {
        public float verticalNormalizedPosition;
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// There is no layout here.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    public class GraphicRaycaster : Component
    {
        /// <summary>
        /// Every active image under this object, with raycastTarget on, whose rect holds the
        /// position; topmost, that is drawn last, first.
        /// </summary>
        public void Raycast(EventSystems.PointerEventData eventData, List<EventSystems.RaycastResult> resultAppendList)
        {
            var tmpImages = new List<Image>();
            Collect(transform, tmpImages);
            for (int i = tmpImages.Count - 1; i >= 0; i--)
            {
                if (tmpImages[i].raycastTarget && tmpImages[i].Holds(eventData.position))
                {
                    resultAppendList.Add(new EventSystems.RaycastResult { gameObject = tmpImages[i].gameObject });
                }
            }
        }

        private static void Collect(Transform parent, List<Image> images)
        {
            if (!parent.gameObject.activeSelf)
            {
                return;
            }
            if (parent.GetComponent<Image>() != null)
            {
                images.Add(parent.GetComponent<Image>());
            }
            for (int i = 0; i < parent.childCount; i++)
            {
                Collect(parent.GetChild(i), images);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
