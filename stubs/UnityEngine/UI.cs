// Stand-in for Unity's UI and event system: graphics, texts, buttons, input fields and the event
// trigger are plain data; the host or a test calls an entry's callback as the EventSystem would.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine.Events
{
    /// <summary>
    /// Listeners run in the order they were added, over a copy taken at Invoke, and EventTrigger
    /// hands its data to each entry of the matching type.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite;
        public float fillAmount = 1f;
        public Type type;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;

        string Plain => Regex.Replace(text ?? string.Empty, "<[^>]*>", string.Empty);

        /// <summary>An estimate: half the font size a character on the longest line.</summary>
        public float preferredWidth
        {
            get
            {
                float w = 0;
                foreach (string line in Plain.Split('\n')) w = Mathf.Max(w, line.Length * fontSize * 0.5f);
                return w;
            }
        }

        /// <summary>
        /// Also an estimate: 1.2 times the font size per line once tags are stripped, where Unity
        /// measures with the font; two lines at size 14 give 33.6.
        /// </summary>
        public float preferredHeight => Plain.Split('\n').Length * fontSize * 1.2f;
    }

    public class Selectable : MonoBehaviour
    {
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }

    public class CanvasScaler : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry e in triggers.ToArray())
                if (e.eventID == id) e.callback.Invoke(data);
        }

        /// <summary>
        /// Only down, up and drag reach the entries here, whereas Unity's EventTrigger forwards
        /// every listed event type.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
    }
}
