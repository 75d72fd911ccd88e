/*
 * Shows the rewards of an opened chest as a popup. Setup builds one cell per reward from a
 * template cell and starts a coroutine. The coroutine plays the chest animation, swaps in the
 * opened sprite and reveals the cells one by one. It may then open a new-item popup for the first
 * customization reward. The cell list is shared by setup, the coroutine and close, and close
 * empties it so that a later chest starts from scratch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;

public class ChestOpenData : IMenuData
{
    public BaseChest m_Chest;
    public List<ChestContent> m_Rewards;
    /// <summary>
    /// The new-item popup can follow only when this is true.
    /// </summary>
    public bool m_NewCustomization;
}

public class MenuChestOpen : PopupMenu<ChestOpenData>
{
    [SerializeField]
    private ChestOpenItem m_Prefab;
    [SerializeField]
    private Image m_ChestImage;
    [SerializeField]
    private Transform m_Container;
    [SerializeField]
    private Text m_Title;
    [SerializeField]
    private GameObject m_StarEffect;
    [SerializeField]
    private UIBaseAnimationHandler m_Anim;

    /// <summary>
    /// Holds the new-item data for the first customization reward. Null means no popup follows the
    /// reveal.
    /// </summary>
    private NewItemData m_Menu;
    private List<ChestOpenItem> m_Entries = new List<ChestOpenItem>();

    protected override void OnSetup(ChestOpenData menuData)
    {
        // Setup runs again when the new-item popup over this one closes; existing cells mean the
        // rewards were already built and animated, so this returns early to avoid duplicates.
        if (m_Entries.Count > 0)
        {
            return;
        }
        m_ChestImage.sprite = Resources.Load<Sprite>(Core.Str.Build("Art/Chests/", menuData.m_Chest.ChestImage));
        // Hides the template itself so that only its clones are shown.
        m_Prefab.gameObject.SetActive(false);

        m_Title.text = LocUtil.Localize(menuData.m_Chest.Title);

        bool customizationAnimated = false;

        foreach (ChestContent rw in menuData.m_Rewards)
        {
            ItemData item = DataBase<ItemData, ItemDataDB>.Get(rw.m_Item);
            ChestOpenItem cell = GameObject.Instantiate(m_Prefab);
            cell.Init(item, rw.m_Quantity);
            // Passing false keeps the clone's local transform values rather than its world
            // position under the container.
            cell.transform.SetParent(m_Container, false);
            m_Entries.Add(cell);

            // The flag restricts this to the first match. For example, rewards of coin, hat and
            // scarf with the flag set pick only the hat.
            if (item.Type == ItemType.Customization && menuData.m_NewCustomization && !customizationAnimated)
            {
                customizationAnimated = true;
                m_Menu = new NewItemData();
                m_Menu.m_Item = item;
            }
        }

        StartCoroutine(AnimateOpen());
    }

    /// <summary>
    /// The cells go with the close, so the next chest builds its own.
    /// </summary>
    protected override void OnClosed()
    {
        foreach (ChestOpenItem cell in m_Entries)
        {
            Destroy(cell.gameObject);
        }
        m_Entries.Clear();
        m_Menu = null;
    }

    IEnumerator AnimateOpen()
    {
        Singleton<AudioManager>.Instance.PlaySound("ui_starcrate_open");
        m_Anim.PlayAnimation(true);
        while (m_Anim.IsPlaying())
        {
            yield return null;
        }

        m_StarEffect.SetActive(true);

        yield return null;
        yield return null;
        // The opened sprite's path puts "Opened" between the folder and the chest's image name.
        m_ChestImage.sprite = Resources.Load<Sprite>(Core.Str.Build("Art/Chests/", "Opened", MenuData.m_Chest.ChestImage));

        foreach (ChestOpenItem item in m_Entries)
        {
            item.ZoopOpen();
            // Each reveal starts 0.3 seconds after the previous one, so three cells start at 0,
            // 0.3 and 0.6 seconds.
            yield return new WaitForSeconds(0.3f);
        }

        if (m_Menu != null)
        {
            // Waits a further half second after the last reveal's delay before stacking the
            // new-item popup.
            yield return new WaitForSeconds(0.5f);
            StaticManager<MenuManager>.Instance.OpenMenu<MenuNewItem, NewItemData>(m_Menu);
        }

    }
}
