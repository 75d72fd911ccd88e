/*
 * Builds the world-select list from every WorldData entry. It reuses item objects created on
 * earlier setups and instantiates only the extra ones needed, then resets the scroll content to
 * its origin. The prefab itself stays inactive and is used only as a template.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

//Don't need to pass in data for this menu
public class WorldSelectData : IMenuData
{
    public WorldSelectData()
    {

    }
}

public class MenuWorldSelect : FullscreenMenu<WorldSelectData>, IMenuAdController, IMenuUpdateHandler
{
    [SerializeField]
    private WorldSelectMenuItem m_Prefab;

    [SerializeField]
    private RectTransform m_ScrollRect;

    private List<WorldSelectMenuItem> m_Entries = new List<WorldSelectMenuItem>();
    private int m_CurrentIndex;
    private float m_ScrollDelta;

    private int m_Frames = 2;

    //--------------
    protected override void OnSetup(WorldSelectData menuData)
    {
        int index = 0;

        m_Prefab.gameObject.SetActive(false);

        foreach (var go in DataBase<WorldData, WorldDataDB>.GetValues())
        {
            WorldSelectMenuItem newitem = null;
            // Items are matched to worlds by position, so a second setup re-inits the same objects
            // instead of duplicating them.
            if (m_Entries != null && m_Entries.Count > index)
            {
                newitem = m_Entries[index];
            }
            else
            {
                newitem = GameObject.Instantiate<WorldSelectMenuItem>(m_Prefab);
                m_Entries.Add(newitem);
            }

            newitem.transform.SetParent(m_ScrollRect, false);
            newitem.Init(go);

            // Ends as the index of the last world, in database order, whose star requirement the
            // player meets.
            if (go.PreReq <= Player.UserWallet.GetStarCount())
                m_CurrentIndex = index;

            ++index;
        }

        m_ScrollRect.anchoredPosition = Vector2.zero;
        m_Frames = 2;
    }
    //--------------
    public void SetBannerAdState()
    {
        CoffeeAdManager.SetBannerAdState(false);
        CoffeeAdManager.SetSquareBannerAdState(false);
    }
    //--------------
    public void OnUpdate()
    {
    }
}
