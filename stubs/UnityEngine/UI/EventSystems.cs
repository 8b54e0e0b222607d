// Stand-in for UnityEngine.EventSystems (UIBehaviour, event data, handler interfaces, EventTrigger, EventSystem): events come from UiDriver, not from a raycaster.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public InputButton button { get; set; }
        public Camera enterEventCamera { get; set; }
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

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>
    /// Only six of Unity's event types exist here, but with Unity's numbers, so stored ids still
    /// match.
    /// </summary>
    public enum EventTriggerType
    {
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        BeginDrag = 13,
        EndDrag = 14
    }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        private List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers
        {
            get { return m_Delegates; }
            set { m_Delegates = value; }
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in m_Delegates.ToArray())
            {
                if (entry.eventID == id && entry.callback != null)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerDown, eventData);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerUp, eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerClick, eventData);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            Execute(EventTriggerType.BeginDrag, eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            Execute(EventTriggerType.Drag, eventData);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            Execute(EventTriggerType.EndDrag, eventData);
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        public static EventSystem current
        {
            get
            {
                // Creates an EventSystem object on first use, whereas Unity's current stays null
                // until one exists in the scene.
                if (s_Current == null)
                {
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_Current;
            }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Only stores the object; Unity's version also sends deselect and select events to the old
        /// and the new selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        public bool IsPointerOverGameObject()
        {
            // Always false here, so the pointer never counts as over UI; Unity returns true while
            // it is over an object that its raycasters hit.
            return false;
        }
    }
}
