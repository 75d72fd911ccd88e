/*
 * xUnit tests that drive the offer, daily login, chest, new item, prop intro and resource readout
 * screens through the game's singletons, then check both the on-screen text and the wallet. The
 * constructor stages each test and Dispose unstages it, so every test starts from fresh wallet and
 * menu state. Helpers build a menu the way the scene wires it (Menu, ChestMenu, OpenDailyLogin),
 * and ServerTime feeds the daily reset manager a server clock by answering the clock request and
 * raising a focus gain. A real-money buy only goes through after IAPPurchaseManager.MarkPaid for
 * its product, so the no-ads test first shows an unpaid click granting nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALDAVIO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using static StoreTests;

/// <summary>The offer and reward screens (jobs 85-92), built as the UI scene holds them.</summary>
public class RewardTests : GameTest
{
    public RewardTests()
    {
        // xUnit creates a new instance for each test method, so Stage runs once before every test.
        Stage();
    }

    public override void Dispose()
    {
        base.Dispose();
        // Unstage runs after the base class teardown, the reverse of construction, where the base
        // constructor runs before Stage.
        Unstage();
    }

    /// <summary>The game server answers, and billing knows the products.</summary>
    static void Billing()
    {
        // Starts the game server at the game's server address, then hands billing the product list
        // from the IAP data table; tests that buy with real money call this first.
        GameServerStandIn.Start(ServerManager.SERVER);
        IAPPurchaseManager.Instance.Init(IAPDataDB.GetIAPSForManager());
    }

    [Fact]
    public void Job85_NoAdsOfferHidesTheBannersAndOnlyAPaidPurchaseRemovesAds()
    {
        Billing();
        MenuNoAds noAds = Menu<MenuNoAds>();
        // A banner is shown before the offer opens, so the next assert can see that opening the
        // offer hides it.
        AdManager.Instance.ShowBanner();
        Menus.OpenMenu<MenuNoAds, NullMenuData>(null);
        Assert.False(AdManager.Instance.BannerShown);
        Assert.Equal("2.99", Get<Text>(noAds, "m_Cost").text);

        // Not yet marked paid: after half a second of frames, the click has granted nothing and
        // the offer is still open.
        noAds.ClickBuy();
        EngineHost.RunFor(0.5f);
        Assert.False(Wallet.PurchasedNoAds);
        Assert.True(noAds.gameObject.activeSelf);

        // Once the product is marked paid, the same click closes the offer and sets the no-ads
        // flag. RunUntil steps frames until its condition holds and reports whether it did.
        IAPPurchaseManager.MarkPaid("com.example.coffee.noads");
        noAds.ClickBuy();
        Assert.True(EngineHost.RunUntil(() => !noAds.gameObject.activeSelf));
        Assert.True(Wallet.PurchasedNoAds);
    }

    [Fact]
    public void Job86_LimitedPackShowsItsTimeAndItemsAndAPaidBuyGivesAndEquips()
    {
        Billing();
        // The pack is added to the wallet's limited shop first, which the timer text depends on;
        // the menu data carries the store entry and a callback that counts calls in bought.
        Wallet.AddToLimitedShop(LimitedTimeStoreDataDB.Get("StarterPack"));
        MenuLimitedPack pack = Menu<MenuLimitedPack>();
        int bought = 0;
        Menus.OpenMenu<MenuLimitedPack, LimitedPackData>(new LimitedPackData { m_Pack = StoreDataDB.Get("StarterPack"), m_PurchaseAction = () => bought++ });
        // The timer reads in hours and minutes, and the two reward cells show the cash amount and
        // the rental duration in pack order.
        Assert.Equal("47h 59m left", Get<Text>(pack, "m_Timer").text);
        Assert.Equal(new[] { "x2000", "24h" }, Get<List<ChestOpenItem>>(pack, "m_Entries").Select(e => Get<Text>(e, "m_Quantity").text));

        // A paid buy closes the pack, runs the callback once, credits the 2000 cash and equips the
        // gold pen model.
        IAPPurchaseManager.MarkPaid("com.example.coffee.starter");
        pack.ClickBuy();
        Assert.True(EngineHost.RunUntil(() => !pack.gameObject.activeSelf));
        Assert.Equal(1, bought);
        Assert.Equal(2000, Wallet.GetCashAmount());
        Assert.Equal("Pen_Gold", Wallet.GetCustomizationItem(CustomizationManager.CustomizationType.PenModel));
    }

    /// <summary>The game server's clock; a focus gain asks it for the time and resets the dailies on a new day.</summary>
    static void ServerTime(DateTime now)
    {
        // Any request to the clock host gets a successful payload whose time is now, written as
        // year-month-day and hours:minutes:seconds.
        UnityWebRequest.Handlers["coffee-server-1.example"] = r => (200, "{\"cmd\":\"clock.get_utc_time\",\"payload\":{\"success\":true,\"time\":\"" + now.ToString("yyyy-MM-dd HH:mm:ss") + "\"}}");
        // The manager instance is fetched before the focus gain, so the manager is in place when
        // focus changes.
        DailyResetManager manager = Singleton<DailyResetManager>.Instance;
        // The focus gain triggers the clock request, and 0.2 s of frames lets the answer arrive
        // and any reset run.
        EngineHost.Focus(true);
        EngineHost.RunFor(0.2f);
    }

    static MenuDailyLogin OpenDailyLogin()
    {
        MenuDailyLogin daily = Menu<MenuDailyLogin>(d =>
        {
            // Fills the seven day cells, named Day1 to Day7, into the list the menu reads as its
            // week grid.
            for (int i = 0; i < 7; i++)
                Get<List<DailyLoginItem>>(d, "m_DayObjects").Add(EngineHost.Build<DailyLoginItem>("Day" + (i + 1)));
            // The countdown sits in its own box in the scene.
            GameObject box = new GameObject("ResetBox");
            box.transform.SetParent(d.transform, false);
            // SetParent with worldPositionStays false keeps the text's local layout inside the new
            // box.
            Get<Text>(d, "m_ResetTime").transform.SetParent(box.transform, false);
        });
        // Opened right after building with no menu data, so each test sees the first layout
        // straight away.
        Menus.OpenMenu<MenuDailyLogin, NullMenuData>(null);
        return daily;
    }

    static List<DailyLoginItem> Days(MenuDailyLogin daily)
    {
        return Get<List<DailyLoginItem>>(daily, "m_DayObjects");
    }

    [Fact]
    public void Job87_DailyRewardIsClaimedOnceADayAlongTheWeekGrid()
    {
        Player.CurrentUser.MarkLevelComplete(3, new LevelResults { m_Stars = 1 });
        // Noon on the first day: the week starts at day one, whose cell is marked current with a
        // count of x100.
        ServerTime(new DateTime(2024, 3, 1, 12, 0, 0));
        MenuDailyLogin daily = OpenDailyLogin();
        Assert.True(Days(daily)[0].m_CurrentObject.activeSelf);
        Assert.Equal("x100", Days(daily)[0].m_Count.text);

        daily.ClickClaim();
        // The claim may take up to 600 frames to close the menu, after which the 100 cash is in
        // the wallet.
        Assert.True(EngineHost.RunUntil(() => !daily.gameObject.activeSelf, 600));
        Assert.Equal(100, Wallet.GetCashAmount());

        // Again the same day: today is checked and the button only closes.
        Menus.OpenMenu<MenuDailyLogin, NullMenuData>(null);
        Assert.True(Days(daily)[0].m_Checkmark.activeSelf);
        Assert.False(Get<GameObject>(daily, "m_Button").activeSelf);
        // With today already claimed, the click changes no cash.
        daily.ClickClaim();
        Assert.Equal(100, Wallet.GetCashAmount());

        // The next day's clock answer keeps day one checked, marks day two current and leaves day
        // three unchecked. Day two's reward is one hint powerup, and the login count reaches 2.
        ServerTime(new DateTime(2024, 3, 2, 12, 0, 0));
        Menus.OpenMenu<MenuDailyLogin, NullMenuData>(null);
        Assert.True(Days(daily)[0].m_Checkmark.activeSelf);
        Assert.True(Days(daily)[1].m_CurrentObject.activeSelf);
        Assert.False(Days(daily)[2].m_Checkmark.activeSelf);
        daily.ClickClaim();
        Assert.True(EngineHost.RunUntil(() => !daily.gameObject.activeSelf, 600));
        Assert.Equal(1, Wallet.GetItemCount("Powerup_Hint"));
        Assert.Equal(2, Wallet.DailyLogins);
    }

    [Fact]
    public void Job87_PastTheLastDayTheWeekStartsAgainAtDayOne()
    {
        Player.CurrentUser.MarkLevelComplete(3, new LevelResults { m_Stars = 1 });
        // Seven logins recorded beforehand make one full week, so this claim wraps around: day one
        // is current, day seven is not checked, and the count goes back to 1 with day one's 100
        // cash.
        for (int i = 0; i < 7; i++)
            Wallet.IncrementDailyLogins();
        ServerTime(new DateTime(2024, 3, 8, 12, 0, 0));
        MenuDailyLogin daily = OpenDailyLogin();
        Assert.True(Days(daily)[0].m_CurrentObject.activeSelf);
        Assert.False(Days(daily)[6].m_Checkmark.activeSelf);

        daily.ClickClaim();
        Assert.Equal(1, Wallet.DailyLogins);
        Assert.Equal(100, Wallet.GetCashAmount());
    }

    /// <summary>The chest menu, whose reward cell zooms itself in.</summary>
    static MenuChestOpen ChestMenu()
    {
        // Returns the built menu, so tests can read its reward cells and chest image.
        return Menu<MenuChestOpen>(m =>
        {
            ChestOpenItem cell = Get<ChestOpenItem>(m, "m_Prefab");
            Set(cell, "m_Anim", cell.gameObject.AddComponent<ZoopAnimation>());
        });
    }

    [Fact]
    public void Job89_ChestOpeningRevealsEachRewardAfterTheOpenAnimation()
    {
        MenuChestOpen menu = ChestMenu();
        Wallet.AddChest(Wallet.GetNextChestData());
        BaseChest chest = Wallet.GetChestsOfType(ChestType.Star)[0];
        // Deducting 10 points makes the star chest claimable. After Claim, the menu holds two
        // cells that stay hidden until the open animation has run, within 300 frames.
        chest.DeductPoints(10);
        Assert.True(chest.Claim());

        List<ChestOpenItem> cells = Get<List<ChestOpenItem>>(menu, "m_Entries");
        Assert.Equal(2, cells.Count);
        Assert.All(cells, c => Assert.False(c.gameObject.activeSelf));
        Assert.True(EngineHost.RunUntil(() => cells.All(c => c.gameObject.activeSelf), 300));
        // The star effect and the opened star chest sprite both follow the type of the claimed
        // chest.
        Assert.True(Get<GameObject>(menu, "m_StarEffect").activeSelf);
        Assert.Equal("OpenedStarChest", Get<Image>(menu, "m_ChestImage").sprite.name);

        // Closed, the popup lets its cells go, so the next chest shows its own rewards.
        ChestOpenItem[] first = cells.ToArray();
        menu.CloseMenu();
        Assert.True(EngineHost.RunUntil(() => !menu.gameObject.activeSelf, 300));
        // The second claim refills the same m_Entries list with two new cells. Every cell from the
        // first chest now compares equal to null, which is how Unity reports destroyed objects.
        Wallet.AddChest(Wallet.GetNextChestData());
        chest = Wallet.GetChestsOfType(ChestType.Star)[0];
        chest.DeductPoints(10);
        Assert.True(chest.Claim());
        Assert.Equal(2, cells.Count);
        Assert.True(EngineHost.RunUntil(() => cells.All(c => c.gameObject.activeSelf), 300));
        Assert.All(first, c => Assert.True(c == null));
    }

    [Fact]
    public void Job90_ANewRentalFromAChestOpensTheNewItemWhichShowsItsTimeAndEquipsIt()
    {
        // The time chest is added at noon and the clock is moved four hours on before it is
        // claimed.
        ServerTime(new DateTime(2024, 3, 1, 12, 0, 0));
        Wallet.AddChest(ChestDataDB.Get("TimeChest"));
        ServerTime(new DateTime(2024, 3, 1, 16, 0, 0));
        // The chest menu is built so the claim has a menu to open into, though only the new-item
        // menu is checked.
        ChestMenu();
        MenuNewItem menu = Menu<MenuNewItem>();
        Assert.True(Wallet.GetChestsOfType(ChestType.Time)[0].Claim());
        // Claiming the rental opens the new-item menu within 600 frames, showing the gold pen with
        // a 24h duration.
        Assert.True(EngineHost.RunUntil(() => menu.gameObject.activeSelf, 600));
        Assert.Equal("Pen_Gold", menu.MenuData.m_Item.ID);
        Assert.Equal("Duration: 24h", Get<Text>(menu, "m_ItemDuration").text);

        // Equip both sets the pen model and closes the menu.
        menu.Equip();
        Assert.Equal("Pen_Gold", Wallet.GetCustomizationItem(CustomizationManager.CustomizationType.PenModel));
        Assert.False(menu.gameObject.activeSelf);
    }

    [Fact]
    public void Job91_PropIntroShowsItsPictureAndIsMarkedSeen()
    {
        MenuPropIntro menu = Menu<MenuPropIntro>();
        // The image name picks the sprite. With no title given, the title text stays empty, and
        // opening the intro stores the image name as a wallet key, which marks it as seen.
        Menus.OpenMenu<MenuPropIntro, PropIntroData>(new PropIntroData { m_Image = "Magnet" });
        Assert.Equal("Magnet", Get<Image>(menu, "m_Image").sprite.name);
        Assert.Equal(string.Empty, Get<Text>(menu, "m_Title").text);
        Assert.True(Wallet.HasKey("Magnet"));

        // The close button hides the menu without any frames being run.
        menu.OnCloseButton();
        Assert.False(menu.gameObject.activeSelf);
    }

    [Fact]
    public void Job92_ReadoutShowsCashAndStarsAndFollowsCashWhileShown()
    {
        Wallet.AddItemToInventory(PlayerWallet.CASHITEMID, 120);
        Wallet.AddItemToInventory(PlayerWallet.STARITEMID, 7);
        ResourceReadouts readout = EngineHost.Build<ResourceReadouts>("Readouts");
        // Both counters are read when the readout is built: 120 cash and 7 stars.
        Assert.Equal("120", Get<Text>(readout, "m_CashCounter").text);
        Assert.Equal("7", Get<Text>(readout, "m_StarCounter").text);

        Wallet.AddItemToInventory(PlayerWallet.CASHITEMID, 30);
        // While the readout is active it follows cash, so 120 + 30 shows 150. Once it is
        // deactivated, a further 50 leaves the text at 150.
        Assert.Equal("150", Get<Text>(readout, "m_CashCounter").text);
        readout.gameObject.SetActive(false);
        Wallet.AddItemToInventory(PlayerWallet.CASHITEMID, 50);
        Assert.Equal("150", Get<Text>(readout, "m_CashCounter").text);
    }
}
