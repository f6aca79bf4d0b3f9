// Stand-in for UnityEngine.EventSystems (Unity is not available here): no pointer raycasts; the host says whether the pointer is over UI.
namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; set; } = new EventSystem();

        // Set by the host: whether the pointer is over a UI element (default false).
        public bool PointerOverGameObject;

        public bool IsPointerOverGameObject() => PointerOverGameObject;
    }

    // The host sends drags by calling the handlers itself.
    public class PointerEventData { }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
