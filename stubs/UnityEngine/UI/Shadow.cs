// Stand-in for Unity's UnityEngine.UI.Shadow (the engine is not on this machine): the game only
// enables and disables it; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Shadow : UIBehaviour
    {
    }
}
