/*
 * Fills one reward tile shown when a chest opens: Init loads the item icon from Art under
 * Resources, hides the tile and sets its label, and ZoopOpen later plays its animation.
 * Customization items show their duration in hours, in red, with the new glow. Only cup face
 * customizations also show the cup image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestOpenItem : MonoBehaviour
{
    [SerializeField]
    Image m_Icon;
    [SerializeField]
    Text m_Quantity;
    [SerializeField]
    GameObject m_NewGlow;
    [SerializeField]
    ZoopAnimation m_Anim;
    [SerializeField]
    Image m_CupImage;


    public void Init(ItemData item, int quantity = 0)
    {
        m_Icon.sprite = Resources.Load<Sprite>(Core.Str.Build("Art/", item.Image));
        gameObject.SetActive(false);
        string type = "Multiplier";

        if (item.Type == ItemType.Customization)
        {
            type = "Hours";
            m_Quantity.color = Color.red;
            // The quantity passed in is replaced by the item's duration.
            quantity = (int)item.Duration;
            m_NewGlow.SetActive(true);
        }
        m_Quantity.text = LocUtil.Localize(type, quantity.ToString());
        m_CupImage.gameObject.SetActive(false);
        if (item.Type == ItemType.Customization)
        {
            CustomizationData d = DataBase<CustomizationData, CustomizationDataDb>.Get(item.ID);

            if (d.Type == CustomizationManager.CustomizationType.CupFace)
            {
                m_CupImage.gameObject.SetActive(true);
            }
        }
    }

    public void ZoopOpen()
    {
        m_Anim.ZoopEvent(true);
    }
}
