/*
 * Tests the store screens by building each menu the way the UI scene holds it, clicking tiles and
 * buttons, and reading private fields through Get and Set. The constructor's Stage call resets the
 * cached player, marks the network reachable and builds the currency burst. Dispose calls
 * base.Dispose and then Unstage, which clears the static equip event. OpenStore builds six tabs
 * with their images and opens MenuStore on a starting tab; Tiles, Tile and Cost read a tab's
 * active entries. Popups such as the confirmation and out-of-resources menus are built before the
 * click that opens them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TALDAVIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The store screens (jobs 77-84), built as the UI scene holds them; buttons run their handlers.</summary>
public class StoreTests : GameTest
{
    public StoreTests()
    {
        Stage();
    }

    public override void Dispose()
    {
        base.Dispose();
        // The equip event is a static field, so it outlives the test instance. Clearing it after
        // base.Dispose keeps handlers from this test's tiles from running in the next one.
        Unstage();
    }

    /// <summary>
    /// Customization tiles add their equip handler at every store opening and remove one copy when
    /// destroyed; the copies left on the static event are dropped.
    /// </summary>
    internal static void Unstage()
    {
        // Setting the private static delegate field to null drops every handler still attached,
        // however many copies piled up.
        typeof(CustomizationManager).GetField("m_EquipmentChanged", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    /// <summary>A new player online, and the scene's currency burst.</summary>
    internal static void Stage()
    {
        // Passing null here stands for the new player, where StartTests passes a new
        // PlayerSaveData instead.
        Player.SetPlayerData(null);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // The configure callback gives the burst's icon source an Image and a linear 0-to-100
        // curve, so both exist before the manager is used.
        EngineHost.Build<CurrencyExplosionManager>("Currency", c =>
        {
            c.m_IconExplosionSource.gameObject.AddComponent<Image>();
            c.m_CurrencyCurve = AnimationCurve.Linear(0f, 0f, 100f, 100f);
        });
    }

    internal static MenuManager Menus
    {
        get { return MenuManager.Instance; }
    }

    internal static PlayerWallet Wallet
    {
        get { return Player.UserWallet; }
    }

    /// <summary>A menu as the UI scene holds it; without an animation it opens and closes at once.</summary>
    internal static T Menu<T>(Action<T> configure = null) where T : GameMenu
    {
        return EngineHost.Build<T>(typeof(T).Name, configure, "m_Animation");
    }

    /// <summary>
    /// The store with a tab per category, its tiles as the scene's prefabs: bundle tiles on the
    /// featured tab, customization tiles on the cup, face and pen tabs (plain tiles when dressed is false).
    /// </summary>
    static MenuStore OpenStore(int tab, bool dressed = true)
    {
        MenuStore store = Menu<MenuStore>(s =>
        {
            // Six tabs, 0 to 5, each with a StoreCategories value equal to its index. i is copied
            // into index on each pass because the lambda would otherwise capture the one shared
            // loop variable.
            for (int i = 0; i < 6; i++)
            {
                int index = i;
                StoreTabMenuItem t = EngineHost.Build<StoreTabMenuItem>("Tab" + i, x =>
                {
                    Set(x, "m_StoreCategory", (StoreCategories)index);
                    Set(x, "m_TabIndex", index);
                    // Tab 0 gets a bundle tile prefab and tabs 3, 4 and 5 get customization tiles.
                    // Tabs 1 and 2, and every tab when dressed is false, get no prefab set here.
                    if (dressed && index == 0)
                        Set(x, "m_ItemPrefab", EngineHost.Build<BundleStoreItem>("BundleTile"));
                    if (dressed && index >= 3)
                        Set(x, "m_ItemPrefab", EngineHost.Build<CustomizationStoreItem>("CustomTile"));
                });
                // Tabs and images are added in the same order, so Tab(store, i) and m_TabImages[i]
                // always refer to the same tab.
                Get<List<StoreTabMenuItem>>(s, "m_Tabs").Add(t);
                Get<List<SpriteColorer>>(s, "m_TabImages").Add(EngineHost.Build<SpriteColorer>("TabImage" + i));
            }
        });
        // Opens the store through MenuManager with the starting tab in StoreMenuData; the object
        // returned is the one built above.
        Menus.OpenMenu<MenuStore, StoreMenuData>(new StoreMenuData { m_StartingTab = tab });
        return store;
    }

    /// <summary>The confirmation popup; its price text carries a shadow in the scene.</summary>
    static T Confirm<T>() where T : MenuPurchaseConfirmation
    {
        // The shadow is added to match the scene, where the confirmation's price text carries one.
        return Menu<T>(c => Get<Text>(c, "m_Cost").gameObject.AddComponent<Shadow>());
    }

    static StoreTabMenuItem Tab(MenuStore store, int index)
    {
        return Get<List<StoreTabMenuItem>>(store, "m_Tabs")[index];
    }

    /// <summary>The tiles a tab shows.</summary>
    static List<T> Tiles<T>(MenuStore store, int tab) where T : StoreItem
    {
        // Only active entries count, so rows the store hides, such as NoAds once it is owned, drop
        // out. Cast throws if an active entry is not a T.
        return Get<List<StoreItem>>(Tab(store, tab), "m_Entries").Where(e => e.gameObject.activeSelf).Cast<T>().ToList();
    }

    static StoreItem Tile(MenuStore store, int tab, string id)
    {
        // Single throws when no active tile has the ID, or when more than one does. A hidden or
        // duplicated row therefore fails the test at the lookup.
        return Tiles<StoreItem>(store, tab).Single(e => Get<StoreData>(e, "m_Data").ID == id);
    }

    static string Cost(StoreItem tile)
    {
        return Get<Text>(tile, "m_Cost").text;
    }

    [Fact]
    public void Job77_EachTabListsItsVisibleRowsAndNoAdsLeavesOnceBought()
    {
        MenuStore store = OpenStore(0);
        Assert.True(Tab(store, 0).gameObject.activeSelf);
        Assert.False(Tab(store, 2).gameObject.activeSelf);
        // Tab 0 lists NoAds before NoAdsBundle, in that order, and tab 1 holds two rows.
        Assert.Equal(new[] { "NoAds", "NoAdsBundle" }, Tiles<StoreItem>(store, 0).Select(t => Get<StoreData>(t, "m_Data").ID));
        Assert.Equal(2, Tiles<StoreItem>(store, 1).Count);
        Assert.False(AdManager.Instance.BannerShown);

        store.ButtonChangeTab(2);
        Assert.True(Tab(store, 2).gameObject.activeSelf);
        Assert.False(Tab(store, 0).gameObject.activeSelf);
        // Selecting a tab colours its tab image ShopOrange.
        Assert.Equal(ColorManager.GetColor("ShopOrange"), Get<List<SpriteColorer>>(store, "m_TabImages")[2].GetComponentInChildren<Image>().color);
        StoreItem hints = Tile(store, 2, "Hint_3");
        // Hint_3 costs 300 and its price shows in RejectRed because the new player has no cash.
        Assert.Equal("300", Cost(hints));
        Assert.Equal(ColorManager.GetColor("RejectRed"), Get<Text>(hints, "m_Cost").color);

        // Owning NOADSID and reopening the store rebuilds tab 0 with only the bundle left.
        Wallet.AddItemToInventory(PlayerWallet.NOADSID, 1);
        store.CloseMenu();
        store = Menus.OpenMenu<MenuStore, StoreMenuData>(new StoreMenuData());
        Assert.Equal(new[] { "NoAdsBundle" }, Tiles<StoreItem>(store, 0).Select(t => Get<StoreData>(t, "m_Data").ID));
    }

    [Fact]
    public void Job78_CashWithConfirmationChargesAndGivesUnpaidIAPGivesNothingFreeGivesAtOnce()
    {
        MenuPurchaseConfirmation confirm = Confirm<MenuPurchaseConfirmation>();
        // The confirmation is built first so that a tile click has a popup to open. Passing false
        // gives the tabs no tile prefab.
        MenuStore store = OpenStore(2, false);
        Wallet.AddItemToInventory(PlayerWallet.CASHITEMID, 500);

        // With 500 cash, clicking Hint_3 only opens the confirmation. ClickBuy then charges 300,
        // leaving 200, and gives 3 hints.
        Tile(store, 2, "Hint_3").ClickItem();
        Assert.Equal(GameMenu.MenuStateEnum.Open, confirm.MenuState);
        Assert.Equal(500, Wallet.GetCashAmount());
        confirm.ClickBuy();
        Assert.False(confirm.gameObject.activeSelf);
        Assert.Equal(200, Wallet.GetCashAmount());
        Assert.Equal(3, Wallet.GetItemCount("Powerup_Hint"));

        store.ButtonChangeTab(1);
        // CashPack_Small is an IAP that was never marked paid, so after half a second the cash is
        // still 200.
        Tile(store, 1, "CashPack_Small").ClickItem();
        confirm.ClickBuy();
        EngineHost.RunFor(0.5f);
        Assert.Equal(200, Wallet.GetCashAmount());

        store.ButtonChangeTab(3);
        // A free cup skips the confirmation. One click takes the new player's Cup_Default count
        // from 1 to 2.
        Assert.Equal("Free", Cost(Tile(store, 3, "Cup_Default")));
        Tile(store, 3, "Cup_Default").ClickItem();
        Assert.Equal(2, Wallet.GetItemCount("Cup_Default"));
    }

    [Fact]
    public void Job79_RewardedAdGivesItsCashUntilTheDailyLimit()
    {
        // Rewarded video is set up before the store opens.
        AdManager.Instance.InitRewardedVideo();
        MenuStore store = OpenStore(1);
        StoreItem video = Tile(store, 1, "RewardedVideo");
        // The bonus text shows views left out of the daily limit of 5.
        Assert.Equal("5/5", Get<Text>(video, "m_BonusText").text);

        // Five views at 50 cash each give 250. Each click is followed by a step so its reward
        // lands before the next check.
        for (int i = 0; i < 5; i++)
        {
            Assert.True(Get<Button>(video, "m_Button").enabled);
            video.ClickItem();
            EngineHost.Step();
        }
        Assert.Equal(250, Wallet.GetCashAmount());
        Assert.Equal("0/5", Get<Text>(video, "m_BonusText").text);
        // At 0/5 the tile's button is disabled.
        Assert.False(Get<Button>(video, "m_Button").enabled);
        Assert.Equal(5, AdManager.Instance.RewardedVideosShown);
    }

    [Fact]
    public void Job80_BundleTileShowsItsPackAndANoAdsBundleOpensTheNoAdsOffer()
    {
        // MenuNoAds is built so that the bundle click has a menu to open.
        MenuNoAds noAds = Menu<MenuNoAds>();
        MenuStore store = OpenStore(0);
        BundleStoreItem bundle = (BundleStoreItem)Tile(store, 0, "NoAdsBundle");
        Assert.True(Get<GameObject>(bundle, "m_PackContainer").activeSelf);
        // The bundle's pack shows two entries, x1 and x3000, while the plain NoAds tile keeps its
        // pack container hidden.
        Assert.Equal(new[] { "x1", "x3000" }, Get<List<BundleObject>>(bundle, "m_Entries").Select(o => Get<Text>(o, "m_Quantitiy").text));
        Assert.Equal("NO ADS BUNDLE", Get<Text>(bundle, "m_NameText").text);
        Assert.False(Get<GameObject>(Tile(store, 0, "NoAds"), "m_PackContainer").activeSelf);

        // Clicking the bundle opens the no-ads offer instead of buying, so cash stays at 0.
        bundle.ClickItem();
        Assert.Equal(GameMenu.MenuStateEnum.Open, noAds.MenuState);
        Assert.Equal(0, Wallet.GetCashAmount());
    }

    [Fact]
    public void Job81_CustomizationTileBuysThenEquipsAndShowsItsRentalTime()
    {
        MenuPurchaseConfirmation confirm = Confirm<MenuPurchaseConfirmation>();
        // 600 cash against Cup_Blue's price of 500, the price Job82 shows, leaves 100 after the
        // buy.
        Wallet.AddItemToInventory(PlayerWallet.CASHITEMID, 600);
        MenuStore store = OpenStore(3);
        CustomizationStoreItem blue = (CustomizationStoreItem)Tile(store, 3, "Cup_Blue");
        CustomizationStoreItem plain = (CustomizationStoreItem)Tile(store, 3, "Cup_Default");
        // The default cup starts equipped with its selected marker on, while the blue cup shows
        // its price.
        Assert.True(Get<GameObject>(plain, "m_SelectedObject").activeSelf);
        Assert.True(Get<GameObject>(blue, "m_PriceObject").activeSelf);

        blue.ClickItem();
        // Buying equips the cup at once and moves the selected marker from the default cup to the
        // blue one.
        confirm.ClickBuy();
        Assert.Equal(100, Wallet.GetCashAmount());
        Assert.Equal("Cup_Blue", Wallet.GetCustomizationItem(CustomizationManager.CustomizationType.Cup));
        Assert.True(Get<GameObject>(blue, "m_SelectedObject").activeSelf);
        Assert.False(Get<GameObject>(plain, "m_SelectedObject").activeSelf);

        // An owned cup is equipped on click, with no confirmation.
        plain.ClickItem();
        Assert.Equal("Cup_Default", Wallet.GetCustomizationItem(CustomizationManager.CustomizationType.Cup));

        // A rental never had shows the hidden look; a rental running shows its time left.
        store.ButtonChangeTab(5);
        // Pen_Gold is a rental the player has never held, so it shows ??? in place of its price.
        Assert.Equal("???", Cost(Tile(store, 5, "Pen_Gold")));
        // Starting the rental and reopening the store rebuilds the tiles. The pen then shows its
        // time left instead of a price, with the cash icon hidden.
        Wallet.AddTemporaryItem("Pen_Gold", string.Empty);
        store.CloseMenu();
        store = Menus.OpenMenu<MenuStore, StoreMenuData>(new StoreMenuData { m_StartingTab = 5 });
        StoreItem pen = Tile(store, 5, "Pen_Gold");
        Assert.Equal("23h 59m", Cost(pen));
        Assert.False(Get<GameObject>(pen, "m_CashIcon").activeSelf);
    }

    [Fact]
    public void Job82_ConfirmationShowsTheCupAndAShortfallOpensOutOfResourcesForTheMissingCash()
    {
        MenuPurchaseConfirmation confirm = Confirm<MenuPurchaseConfirmation>();
        MenuOutOfResources oor = Menu<MenuOutOfResources>();
        // 320 cash against a price of 500 turns the price red. ClickBuy opens the out-of-resources
        // menu for the missing 180 (500 - 320).
        Wallet.AddItemToInventory(PlayerWallet.CASHITEMID, 320);
        MenuStore store = OpenStore(3);
        Tile(store, 3, "Cup_Blue").ClickItem();
        Assert.Equal("Blue cup", Get<Text>(confirm, "m_Header").text);
        Assert.Equal("500", Get<Text>(confirm, "m_Cost").text);
        Assert.Equal(ColorManager.GetColor("RejectRed"), Get<Text>(confirm, "m_Cost").color);
        Assert.True(Get<Image>(confirm, "m_SecondaryImage").gameObject.activeSelf);

        confirm.ClickBuy();
        Assert.Equal(GameMenu.MenuStateEnum.Open, oor.MenuState);
        Assert.Equal(PlayerWallet.CASHITEMID, oor.MenuData.m_ItemID);
        Assert.Equal(180, oor.MenuData.m_RequiredCount);
        // Time stops while the out-of-resources menu is open, and the cash is left untouched.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(320, Wallet.GetCashAmount());
    }

    [Fact]
    public void Job83_RentalReBuyShowsTheDiscountAndChargesIt()
    {
        MenuTempItemPurchaseConfirmation confirm = Confirm<MenuTempItemPurchaseConfirmation>();
        Wallet.AddItemToInventory(PlayerWallet.CASHITEMID, 1000);
        // The rental is already held, so clicking the pen offers a re-buy at 50%. The confirmation
        // shows 150, and the re-buy takes 1000 down to 850.
        Wallet.AddTemporaryItem("Pen_Gold", string.Empty);
        MenuStore store = OpenStore(5, false);

        Tile(store, 5, "Pen_Gold").ClickItem();
        Assert.Equal("150", Get<Text>(confirm, "m_Cost").text);
        Assert.Equal("50% price", Get<Text>(confirm, "m_BannerText").text);
        // Equip on the confirmation equips the pen without buying it and closes the popup.
        confirm.Equip();
        Assert.Equal("Pen_Gold", Wallet.GetCustomizationItem(CustomizationManager.CustomizationType.PenModel));
        Assert.False(confirm.gameObject.activeSelf);

        Tile(store, 5, "Pen_Gold").ClickItem();
        confirm.ClickBuy();
        Assert.Equal(850, Wallet.GetCashAmount());
        // After the re-buy the wallet holds one Pen_Gold.
        Assert.Equal(1, Wallet.GetItemCount("Pen_Gold"));
    }

    static MenuOutOfResources OpenOutOfHints(Action onComplete)
    {
        MenuOutOfResources oor = Menu<MenuOutOfResources>();
        // As MenuHud.TriggerOutOfResources asks for a hint.
        OORData data = new OORData { m_ItemID = "Powerup_Hint", m_RequiredCount = 1, m_IgnoreMinimum = true, m_CompleteCallback = onComplete };
        Menus.OpenMenu<MenuOutOfResources, OORData>(data);
        return oor;
    }

    static List<MiniStoreItem> Offers(MenuOutOfResources oor)
    {
        // Only active offers count; the first Job84 test expects exactly one offer for hints.
        return Get<List<MiniStoreItem>>(oor, "m_Entries").Where(e => e.gameObject.activeSelf).ToList();
    }

    [Fact]
    public void Job84_MiniStoreSellsTheMissingItemThenClosesWithItsCallback()
    {
        int done = 0;
        // 300 cash buys the single hint offer. It gives 3 hints and leaves 0 cash, runs the
        // callback once, closes the menu and sets the time scale back to 1.
        Wallet.AddItemToInventory(PlayerWallet.CASHITEMID, 300);
        MenuOutOfResources oor = OpenOutOfHints(() => done++);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("0", Get<Text>(oor, "m_OwnedCount").text);
        MiniStoreItem offer = Assert.Single(Offers(oor));

        offer.ClickItem();
        Assert.Equal(1, done);
        Assert.Equal(3, Wallet.GetItemCount("Powerup_Hint"));
        Assert.Equal(0, Wallet.GetCashAmount());
        Assert.False(oor.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Job84_BuyingTheMissingCashInsideTheMiniStoreEndsAndCloses()
    {
        AdManager.Instance.InitRewardedVideo();
        Wallet.AddItemToInventory(PlayerWallet.CASHITEMID, 250);
        MenuOutOfResources oor = OpenOutOfHints(() => { });
        // With 250 cash the hint offer is 50 short (300 - 250). Clicking it switches the same menu
        // to asking for that missing cash.
        Offers(oor)[0].ClickItem();
        Assert.Equal(PlayerWallet.CASHITEMID, oor.MenuData.m_ItemID);
        Assert.Equal(50, oor.MenuData.m_RequiredCount);

        // One rewarded video brings the cash to 300, which covers the shortfall, so the menu ends,
        // closes and lets time run again.
        Offers(oor).Single(o => Get<StoreData>(o, "m_Data").ID == "RewardedVideo").ClickItem();
        EngineHost.Step();
        Assert.Equal(300, Wallet.GetCashAmount());
        Assert.False(oor.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ASecondPressWhileTheConfirmationClosesBuysNothingMore()
    {
        // Built without the m_Animation name that Menu passes, so this confirmation takes steps to
        // open and close. RunUntil waits up to 120 steps for it to open.
        MenuPurchaseConfirmation confirm = EngineHost.Build<MenuPurchaseConfirmation>("Confirm", c => Get<Text>(c, "m_Cost").gameObject.AddComponent<Shadow>());
        Wallet.AddItemToInventory(PlayerWallet.CASHITEMID, 1000);
        MenuStore store = OpenStore(2);
        Tile(store, 2, "Hint_3").ClickItem();
        Assert.True(EngineHost.RunUntil(() => confirm.MenuState == GameMenu.MenuStateEnum.Open, 120));

        confirm.ClickBuy();
        // The second press lands while the popup is closing. Only the first one charges: 1000 -
        // 300 = 700, with 3 hints.
        confirm.ClickBuy();
        Assert.Equal(700, Wallet.GetCashAmount());
        Assert.Equal(3, Wallet.GetItemCount("Powerup_Hint"));
    }
}
