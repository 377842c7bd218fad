// Stand-in for the Unity engine's UI, event system and events (UnityEngine.UI,
// UnityEngine.EventSystems, UnityEngine.Events) and for TextMeshPro (TMPro). The host calls the
// pointer handlers and button events that a screen's touches would raise.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        /// <summary>
        /// Nothing in this stub reads this flag, so changing it has no effect; Unity's Selectable
        /// also updates its visual state from it, and Unity's Button ignores pointer clicks while
        /// it is false.
        /// </summary>
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Image : MonoBehaviour
    {
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_FontAsset : Object
    {
    }

    public enum TextAlignmentOptions
    {
        Center
    }

    public class TMP_Text : MonoBehaviour
    {
        public string text;
        public TMP_FontAsset font;
        public float fontSize;
        public Color color;
        public TextAlignmentOptions alignment;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
