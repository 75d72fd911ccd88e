/*
 * Popup announcing a newly unlocked world. It shows the world's image from Resources under World/
 * and a title localized from the world name plus Unlocked; Play loads the world's start level.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class WorldUnlockData : IMenuData
{
    public WorldData m_World;
}

public class MenuWorldUnlock : PopupMenu<WorldUnlockData>
{
    [SerializeField]
    private Text m_Title;
    [SerializeField]
    private Text m_Desc;
    [SerializeField]
    private Image m_Image;

    protected override void OnSetup(WorldUnlockData menuData)
    {
        base.OnSetup(menuData);

        m_Image.sprite = Resources.Load<Sprite>("World/" + menuData.m_World.WorldImage);

        m_Title.text = LocUtil.Localize(menuData.m_World.Name + "Unlocked");
    }

    public void ClickPlay()
    {
        GameStateManager.Instance.LoadLevel(MenuData.m_World.StartLevelIndex, false);
    }
}
