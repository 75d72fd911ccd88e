/*
 * Exercises the player save, wallet, chests, customization and limited-time store through
 * Player.CurrentUser and Player.UserWallet inside a hosted engine. Each test begins from a freshly
 * loaded player, because the constructor drops the cached player data. A save is checked by
 * writing it to PlayerPrefs and then dropping the cache again. Timed tests use ServerTime to set a
 * fake game-server clock, so chest and rental timers move forward without any waiting.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>Jobs 9, 88, 99, 101: the wallet and the save through Player.CurrentUser, as the game reaches them.</summary>
public class WalletTests : GameTest
{
    /// <summary>
    /// The time the fake server reports; the handler reads it on each request, not when the handler
    /// is registered.
    /// </summary>
    DateTime m_ServerNow = new DateTime(2024, 3, 1, 12, 0, 0);

    public WalletTests()
    {
        // Dropping the cached player makes the next Player.CurrentUser read load from PlayerPrefs,
        // as the save tests rely on.
        Player.SetPlayerData(null);
    }

    /// <summary>The game server's clock: a focus gain asks it for the time.</summary>
    void ServerTime(DateTime now)
    {
        m_ServerNow = now;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Every request to ServerManager.SERVER gets a successful clock.get_utc_time reply, with
        // m_ServerNow written as yyyy-MM-dd HH:mm:ss.
        UnityWebRequest.Handlers[ServerManager.SERVER] = r => (200, "{\"cmd\":\"clock.get_utc_time\",\"payload\":{\"success\":true,\"time\":\"" + m_ServerNow.ToString("yyyy-MM-dd HH:mm:ss") + "\"}}");
        // Reading Instance makes sure a DailyResetManager exists before the focus gain, even after
        // the time-chest test destroys it.
        DailyResetManager manager = Singleton<DailyResetManager>.Instance;
        EngineHost.Focus(true);
        // Runs the engine for 0.2 s so the request and its reply are handled before the test reads
        // any timer.
        EngineHost.RunFor(0.2f);
        // With a zero offset, the times the tests expect follow the server clock hour for hour.
        Player.CurrentUser.m_timeZoneOffest = 0;
    }

    [Fact]
    public void Job9_SaveReadBackAfterTheCacheIsDroppedAndABrokenSaveGivesADefaultPlayer()
    {
        PlayerSaveData user = Player.CurrentUser;
        // Level 3 is finished with 1, 3 and then 2 stars. After the reload both the level and the
        // wallet report 3, so the best result is kept rather than the sum of 6.
        user.MarkLevelComplete(3, new LevelResults { m_Stars = 1 });
        user.MarkLevelComplete(3, new LevelResults { m_Stars = 3, m_Bonus = true });
        user.MarkLevelComplete(3, new LevelResults { m_Stars = 2 });
        // The first daily login shows; after MarkDailyReward and a reload, it no longer does.
        Assert.True(user.ShowDailyLogin());
        user.MarkDailyReward();
        user.Wallet.AddItemToInventory(PlayerWallet.CASHITEMID, 250);
        user.Wallet.AddKey("Rated");
        user.Wallet.AddChest(user.Wallet.GetNextChestData());
        user.Wallet.GetChestsOfType(ChestType.Star)[0].DeductPoints(4);
        user.Settings.m_MusicOn = false;
        Player.SavePlayer();

        Player.SetPlayerData(null);
        user = Player.CurrentUser;
        Assert.Equal(3, user.GetStarsForLevel(3));
        Assert.Equal(3, user.Wallet.GetStarCount());
        Assert.False(user.ShowDailyLogin());
        Assert.Equal(250, user.Wallet.GetCashAmount());
        Assert.True(user.Wallet.HasKey("Rated"));
        Assert.Equal(4, user.Wallet.GetChestsOfType(ChestType.Star).Single().CurrentVal());
        Assert.False(user.Settings.m_MusicOn);

        // A truncated JSON save makes loading fall back to a default player with no stars and no
        // cash, and the failure is logged.
        PlayerPrefs.SetString(Player.USER_PLAYER_PREF, "{\"results\": [broken");
        Player.SetPlayerData(null);
        Assert.Equal(0, Player.CurrentUser.GetStarsForLevel(3));
        Assert.Equal(0, Player.UserWallet.GetCashAmount());
        Assert.Contains(Application.Log, l => l.Contains("Failed to deserialize local save"));
    }

    [Fact]
    public void Job88_StarChestDeductsBanksTheRestAndClaimRollsOneRewardPerSlot()
    {
        PlayerWallet wallet = Player.UserWallet;
        wallet.AddChest(wallet.GetNextChestData());
        BaseChest chest = wallet.GetChestsOfType(ChestType.Star)[0];
        chest.DeductPoints(4);
        // Four points give a progress of 0.4, so a star chest needs 10 points.
        Assert.Equal(0.4f, chest.Progress(), 3);
        Assert.False(chest.Claim());
        chest.DeductPoints(9);
        // Nine more points make 13 in total; the 3 over the target of 10 go into m_BankedStars.
        Assert.Equal(3, wallet.m_BankedStars);

        // The menu is built before the claim so that the claim can open it with the rolled
        // rewards.
        MenuChestOpen menu = EngineHost.Build<MenuChestOpen>("ChestOpen", null, "m_Animation");
        Assert.True(chest.Claim());
        Assert.Empty(wallet.GetChestsOfType(ChestType.Star));
        ChestData data = ChestDataDB.Get("StarChest");
        // Counts the distinct StarChest items the wallet now holds; two reward slots give two
        // items.
        int gained = data.Item.Distinct().Count(i => wallet.GetItemCount(i) > 0);
        Assert.Equal(2, gained);
        // The chest menu opens with the rolled rewards.
        Assert.Equal(GameMenu.MenuStateEnum.Open, menu.MenuState);
        Assert.Same(chest, menu.MenuData.m_Chest);
        Assert.Equal(2, menu.MenuData.m_Rewards.Count);
        // A second claim fails because the chest has left the wallet.
        Assert.False(chest.Claim());

        // The next star chest starts with the banked stars.
        wallet.AddChest(wallet.GetNextChestData());
        // The next star chest starts with the 3 banked stars and empties the bank.
        Assert.Equal(3, wallet.GetChestsOfType(ChestType.Star)[0].CurrentVal());
        Assert.Equal(0, wallet.m_BankedStars);
    }

    [Fact]
    public void Job88_TimeChestCountsDownItsHoursThenOpensAndKeepsItsTimeThroughASave()
    {
        ServerTime(new DateTime(2024, 3, 1, 12, 0, 0));
        Player.UserWallet.AddChest(ChestDataDB.Get("TimeChest"));
        BaseChest chest = Player.UserWallet.GetChestsOfType(ChestType.Time)[0];
        // Four hours is 14400 s; the 5 s margin allows for real time passing during the test.
        Assert.InRange(chest.CurrentVal(), 4 * 3600 - 5, 4 * 3600);
        Assert.InRange(chest.Progress(), 0f, 0.01f);
        Assert.False(chest.Claim());

        // A new launch loads the save before the server has told the time.
        Player.SavePlayer();
        Player.SetPlayerData(null);
        // Destroying the manager makes the reload happen before any server time is known again.
        UnityEngine.Object.DestroyImmediate(Singleton<DailyResetManager>.Instance.gameObject);
        chest = Player.UserWallet.GetChestsOfType(ChestType.Time)[0];
        ServerTime(new DateTime(2024, 3, 1, 13, 0, 0));
        // One hour after the start, 3 of the 4 hours remain, so progress is 0.25.
        Assert.InRange(chest.CurrentVal(), 3 * 3600 - 5, 3 * 3600);
        Assert.InRange(chest.Progress(), 0.25f, 0.26f);

        // Four hours after the start the timer reaches zero and the chest can be claimed.
        ServerTime(new DateTime(2024, 3, 1, 16, 0, 0));
        Assert.Equal(0, chest.CurrentVal());
        Assert.Equal(1f, chest.Progress());
        Assert.True(chest.Claim());
        Assert.Equal(100, Player.UserWallet.GetCashAmount());
        Assert.Equal(1, Player.UserWallet.GetItemCount("Powerup_Slo"));
    }

    [Fact]
    public void Job99_EquipNeedsOwnershipOrARentalAndTheAssetFollowsTheSlot()
    {
        int changes = 0;
        EventHandler counter = (o, e) => changes++;
        CustomizationManager.m_EquipmentChanged += counter;
        try
        {
            CustomizationManager manager = CustomizationManager.Instance;
            Assert.Equal("Cup_Default", manager.GetCustomizationAsset<Material>(CustomizationManager.CustomizationType.Cup).name);
            manager.TryEquip(CustomizationDataDb.Get("Cup_Blue"));
            // Cup_Blue is not owned yet, so the equip does nothing and raises no event.
            Assert.Equal(0, changes);

            Player.UserWallet.AddItemToInventory("Cup_Blue", 1);
            manager.TryEquip(CustomizationDataDb.Get("Cup_Blue"));
            Assert.Equal("Cup_Blue", manager.GetCustomizationAsset<Material>(CustomizationManager.CustomizationType.Cup).name);
            Assert.False(Player.UserWallet.IsItemEquiped(CustomizationDataDb.Get("Cup_Default")));

            Player.UserWallet.AddTemporaryItem("Pen_Gold", string.Empty);
            manager.TryEquip(CustomizationDataDb.Get("Pen_Gold"));
            // Equipping Pen_Gold also sets the Ink slot to Ink_Gold.
            Assert.Equal("Ink_Gold", Player.UserWallet.GetCustomizationItem(CustomizationManager.CustomizationType.Ink));
            manager.TryEquip(CustomizationDataDb.Get("Cup_Default"));
            // Three changes: Cup_Blue, Pen_Gold and Cup_Default.
            Assert.Equal(3, changes);

            // An item that the data no longer has shows the slot's default.
            Player.UserWallet.SetCustomizationItem(CustomizationManager.CustomizationType.Cup, "Cup_Retired");
            Assert.Equal("Cup_Default", manager.GetCustomizationAsset<Material>(CustomizationManager.CustomizationType.Cup).name);
        }
        finally
        {
            // The event is static, so the counter is removed to keep it from counting in later
            // tests.
            CustomizationManager.m_EquipmentChanged -= counter;
        }
    }

    [Fact]
    public void Job101_LimitedTimeStoreTriggersOnceAndTimesItsStoreRow()
    {
        // Level 4 triggers nothing and level 5 triggers StarterPack. A second check at level 5
        // returns null, so the offer fires only once, and its row runs for 48 hours.
        Assert.Null(LimitedTimeStoreDataDB.CheckTrigger(StoreTriggers.PlayerLevel, 4));
        Assert.Equal("StarterPack", LimitedTimeStoreDataDB.CheckTrigger(StoreTriggers.PlayerLevel, 5).ID);
        Assert.Null(LimitedTimeStoreDataDB.CheckTrigger(StoreTriggers.PlayerLevel, 5));
        Assert.InRange(Player.UserWallet.LimitedShopTime("StarterPack"), 48 * 3600 - 5, 48 * 3600);
    }

    [Fact]
    public void RentalTimeIsMinusOneUnrentedAndAnExpiredRentalLeavesItsSlotToTheDefault()
    {
        // An unrented item reports -1.
        Assert.Equal(-1, Player.UserWallet.TempItemTime("Pen_Gold"));
        Player.UserWallet.AddTemporaryItem("Pen_Gold", string.Empty);
        Player.UserWallet.AddTemporaryItem("Pen_Gold", string.Empty);
        // Renting Pen_Gold a second time leaves the timer at no more than 48 hours.
        Assert.InRange(Player.UserWallet.TempItemTime("Pen_Gold"), 48 * 3600 - 5, 48 * 3600);

        // A save whose rental ended an hour ago, with the gold pen and ink still equipped.
        string expired = "{\"wallet\":{\"tempItems\":{\"Pen_Gold\":" + DateTime.UtcNow.AddHours(-1).Ticks + "},\"customization\":{\"PenModel\":\"Pen_Gold\",\"Ink\":\"Ink_Gold\"}}}";
        PlayerPrefs.SetString(Player.USER_PLAYER_PREF, expired);
        Player.SetPlayerData(null);
        // After loading, the expired rental reports 0 and both slots are back to their defaults.
        Assert.Equal(0, Player.UserWallet.TempItemTime("Pen_Gold"));
        Assert.Equal("Pen_Default", Player.UserWallet.GetCustomizationItem(CustomizationManager.CustomizationType.PenModel));
        Assert.Equal("Ink_Default", Player.UserWallet.GetCustomizationItem(CustomizationManager.CustomizationType.Ink));
    }
}
