// Stand-in for the Unity engine: UIBehaviour, EventSystem, pointer event data and handler interfaces.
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

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    /// <summary>The scene's event system; the one enabled last is current.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        [SerializeField]
        private bool m_sendNavigationEvents = true;

        public bool sendNavigationEvents
        {
            get { return m_sendNavigationEvents; }
            set { m_sendNavigationEvents = value; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Each enable takes over as current here, unlike Unity, which lists enabled event
            // systems and keeps the earliest one current.
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this)
            {
                // current becomes null even while another event system is still enabled, unlike
                // Unity, which falls back to the next one in its list.
                current = null;
            }
            base.OnDisable();
        }
    }

    public class BaseEventData
    {
        internal BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        internal PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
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
}
