// Stand-in for I2 Localization's I2.Loc.LanguageSource component (the package is not on this
// machine). The boot instantiates the "LanguageSource" prefab that carries it; the terms themselves
// are read by the LocalizationManager stand-in from Resources/I2Languages.
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSource : MonoBehaviour
    {
    }
}
