// Stand-in for Unity's UnityEngine.UI.Selectable and Button (the engine is not on this machine): the
// game only enables and disables them; a test standing for the player calls the bound method itself.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
    }

    public class Button : Selectable
    {
    }
}
