// Stand-in for the Unity engine: UI event system (UnityEngine.EventSystems). No pointer events are raised by it: the host
// clicks a button itself.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    /// current is the last one enabled, else a detached one with nothing selected.
    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;

        public static EventSystem current => _current != null ? _current : (_current = new EventSystem());

        public GameObject currentSelectedGameObject { get; internal set; }

        void OnEnable() { _current = this; }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IEventSystemHandler { }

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
}
