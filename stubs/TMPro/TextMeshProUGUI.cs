// Stand-in for TextMesh Pro's TMPro namespace (the package is not on this machine): the game imports
// it and calls nothing, so the namespace holds only its text component.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
    }
}
