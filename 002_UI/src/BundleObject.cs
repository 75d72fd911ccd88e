/*
 * Shows one bundle entry by setting its icon, writing the amount through the localized
 * "Multiplier" text, and switching the object on.
 */
using UnityEngine;
using UnityEngine.UI;

public class BundleObject : MonoBehaviour
{
     [SerializeField]
     Image m_Icon;

     [SerializeField]
     Text m_Quantitiy;
    
      
     public void Init(Sprite image, int amount)
     {
	     m_Icon.sprite = image;
	     m_Quantitiy.text = LocUtil.Localize("Multiplier", amount.ToString());
	     gameObject.SetActive(true);
     }
}
