/*
 * A color animation asset that adds a list of color data keys to its base type.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "NewColorAnimation", menuName = "UIAnimation/CoffeeColorAnimation", order = -1)]
public class CoffeeUIColorAnimation : UIColorAnimation
{
    public string[] m_ColorDataKeys;
}
