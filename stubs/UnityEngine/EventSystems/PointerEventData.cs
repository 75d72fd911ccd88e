// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData (the engine is not on this machine):
// the game only receives it.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }
}
