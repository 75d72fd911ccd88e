// Stand-in for Unity's UnityEngine.EventSystems handler interfaces (the engine is not on this machine).
// No event system runs here: a test standing for the player calls the handler itself.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
