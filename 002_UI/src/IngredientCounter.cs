/*
 * Drives a fill bar. Init resets it to empty, and UpdateBars caps the value at 1 so the bar never
 * overfills.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngredientCounter : MonoBehaviour {

    [SerializeField]
    private Image m_Bar;

    [SerializeField]
    private GameObject m_Obj;

    private Color m_ColorTemp = Color.black;

    public void Init(bool active)
    {
        UpdateBars(0.0f);
	}

    public void UpdateBars(float perc)
    {
        m_Bar.fillAmount = Mathf.Min(1.0f, perc);
    }
}
