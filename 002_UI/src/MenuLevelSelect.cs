/*
 * Shows one world's levels next to a globe. OnSetup creates the globe once, or reactivates it, and
 * ChangeWorld then fills a pooled list of level items for the world's level range and totals the
 * player's stars against the world's maximum. NextWorld and PreviousWorld step the world index;
 * ChangeWorld ignores a null world, so stepping past either end does nothing. The globe is hidden
 * when the menu is backgrounded or closed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectData : IMenuData
{
    /// <summary>
    /// Index of the world to open, passed to WorldDataDB.ByWorldIndex.
    /// </summary>
    public int m_WorldID;
}

public class MenuLevelSelect : FullscreenMenu<LevelSelectData>, IMenuAdController
{
    [SerializeField] Text m_LocationName = null;
    [SerializeField] Text m_StarCount = null;
    [SerializeField] LevelSelectMenuItem m_ItemPrefab = null;
    [SerializeField] Transform m_ScrollContainer = null;
    [SerializeField] Globe m_GlobePrefab = null;
    [SerializeField] GameObject m_3StarMetal = null;
    [SerializeField] GameObject m_4StarMetal = null;
    [SerializeField] GameObject m_StarContainer = null;
    [SerializeField] Text m_LockedText = null;

    WorldData m_CurrentData;
    List<LevelSelectMenuItem> m_Entries;

    /// <summary>
    /// Created from m_GlobePrefab on the first setup and reused afterwards.
    /// </summary>
    Globe m_GlobeInstance;

    protected override void OnSetup(LevelSelectData menuData)
    {
        if (m_GlobeInstance == null)
        {
            m_GlobeInstance = Instantiate(m_GlobePrefab);
        }
        else
        {
            m_GlobeInstance.gameObject.SetActive(true);
        }

        m_GlobeInstance.OnSetup();

        // The template item is hidden; level items are cloned from it in ChangeWorld.
        m_ItemPrefab.gameObject.SetActive(false);

        ChangeWorld(WorldDataDB.ByWorldIndex(base.MenuData.m_WorldID), true);
    }

    protected override void OnBackgrounded()
    {
        m_GlobeInstance.gameObject.SetActive(false);
    }

    protected override void OnClosed()
    {
        m_GlobeInstance.gameObject.SetActive(false);
    }

    private void ChangeWorld(WorldData world, bool jump = false)
    {
        if (world == null)
        {
            return;
        }

        // True while the player has fewer stars than the world's PreReq. The locked text then
        // replaces the star container.
        var gameStarReq = world.PreReq > Player.CurrentUser.Wallet.GetStarCount();

        m_StarContainer.SetActive(!gameStarReq);
        m_LockedText.gameObject.SetActive(gameStarReq);
        m_LockedText.text = LocUtil.Localize(
            "WorldLockedHeader", world.PreReq.ToString());

        bool allStars = true;

        m_CurrentData = world;
        if (m_CurrentData == null)
        {
            Debug.LogError("Failed to retrieve world data with id: " + (base.MenuData.m_WorldID).ToString());
            return;
        }

        m_GlobeInstance.ChangeWorld(world, jump);

        // Name
        m_LocationName.text = LocUtil.Localize(m_CurrentData.Name).ToUpper();

        // Level Data
        var currentStarCount = 0;

        // The range is inclusive, so a world with levels 1 to 10 gives range 9 and builds 10
        // items.
        var range = m_CurrentData.EndLevelIndex - m_CurrentData.StartLevelIndex;

        if (m_Entries == null)
        {
            m_Entries = new List<LevelSelectMenuItem>();
        }

        // Pooling: all existing items are hidden, the first ones are reused, and new ones are only
        // instantiated past the pool size.
        int startingCount = m_Entries.Count;
        for (int i = 0; i < startingCount; ++i)
        {
            m_Entries[i].gameObject.SetActive(false);
        }

        var starMultiplier = 0;
        var starMulti2 = 0;

        // populate entry
        for (int i = 0; i <= range; ++i)
        {
            LevelSelectMenuItem wItem = null;
            if (startingCount <= i)
            {
                wItem = Instantiate(m_ItemPrefab);
                m_Entries.Add(wItem);
            }
            else
            {
                wItem = m_Entries[i];
            }

            int index = m_CurrentData.StartLevelIndex + i;
            wItem.gameObject.transform.SetParent(m_ScrollContainer, false);
            wItem.Init(index);
            var stars = Player.CurrentUser.GetStarsForLevel(index);
            currentStarCount += stars;

            // starMultiplier counts 3 stars per level. starMulti2 adds one more for each level at
            // or past FirstBonusStarLevel. Ten levels with the bonus starting at the sixth give 30
            // and 35.
            starMultiplier += 3;
            starMulti2 += 3;

            if (index >= (int)FloatPropertyDB.GetFloat("FirstBonusStarLevel"))
            {
                starMulti2++;
            }
        }

        allStars = currentStarCount >= starMultiplier;
        // Maxed needs every star, bonus ones included, and a world that has bonus levels. The
        // 3-star metal shows only when all regular stars are earned but the world is not maxed.
        var isMaxed = currentStarCount >= starMulti2 &&
            starMultiplier < starMulti2;

        // D2 pads to two digits, so 7 of 35 reads "07" and "35".
        var starString = LocUtil.Localize("Sheet1/UI_Progress", currentStarCount.ToString("D2"), starMulti2.ToString("D2"));
        m_StarCount.text = starString;

        if (m_3StarMetal != null)
        {
            m_3StarMetal.SetActive(allStars && !isMaxed);
        }

        if (m_4StarMetal != null)
        {
            m_4StarMetal.SetActive(isMaxed);
        }
    }

    public void NextWorld()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        // Uses m_CurrentData, so it relies on an earlier ChangeWorld that found a world.
        WorldData world = WorldDataDB.ByWorldIndex(m_CurrentData.WorldIndex + 1);
        ChangeWorld(world);
    }

    public void PreviousWorld()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

        WorldData world = WorldDataDB.ByWorldIndex(m_CurrentData.WorldIndex - 1);
        ChangeWorld(world);
    }

    public void ButtonBack()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        this.CloseMenu();
    }

    /// <summary>
    /// Both banner types stay off on this screen.
    /// </summary>
    public void SetBannerAdState()
    {
        CoffeeAdManager.SetBannerAdState(false);
        CoffeeAdManager.SetSquareBannerAdState(false);
    }
}
