/*
 * Checks the data tables loaded from data files and the lookups built on them. Every table loads
 * without logging errors. IDs used across tables resolve. Unknown or out-of-range keys give null
 * or a default. World rotations parse the same under any locale. Chest and level-end tables group
 * and pool their rows. Tunable values and RefList behave as the asserts describe. SetField writes
 * private fields through reflection so a test can wire an asset to a tunable.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
    [Fact]
    public void EveryDataFileLoadsThroughItsTableAndItsIdsJoin()
    {
        Assert.NotEmpty(FloatPropertyDB.GetValues());
        Assert.NotEmpty(StringPropertyDB.GetValues());
        Assert.NotEmpty(ListPropertyDB.GetValues());
        Assert.NotEmpty(NotificationDataDb.GetValues());
        Assert.NotEmpty(PenLinkDB.GetValues());
        Assert.Equal("Level_1", LevelDataDB.GetValues()[0].ID);
        // For every level, its world ID and its difficulty must resolve in their own tables.
        foreach (LevelData level in LevelDataDB.GetValues())
        {
            Assert.NotNull(WorldDataDB.Get(level.WorldID));
            Assert.NotNull(DifficultyDataDB.Get(level.Difficulty));
        }
        foreach (StoreData row in StoreDataDB.GetValues())
        {
            // A Reward entry in GiveItems is not an item ID, so it is left out of the item join.
            Assert.All(row.GiveItems.Where(i => i != "Reward"), i => Assert.NotNull(ItemDataDB.Get(i)));
            // A row's IAPID must find its IAP row, and that row's product ID must then find a row
            // again.
            Assert.True(string.IsNullOrEmpty(row.IAPID) || IAPDataDB.ByProductID(IAPDataDB.Get(row.IAPID).ProductID) != null);
        }
        Assert.All(ChestDataDB.GetValues().SelectMany(c => c.Item), i => Assert.NotNull(ItemDataDB.Get(i)));
        Assert.Equal("Cash", DailyRewardsDB.ByDay(7).Item);
        // Day 8 has no row, and asking for it returns null rather than throwing.
        Assert.Null(DailyRewardsDB.ByDay(8));
        // An index one past the level count returns null.
        Assert.Null(LevelDataDB.ByLevelIndex(LevelDataDB.GetValues().Count + 1));
        Assert.Null(ItemDataDB.Get(null));
        Assert.Null(ItemDataDB.Get("NoSuchItem"));
        Assert.Equal(27, Resources.Load<ColorData>("Data/ColorData").m_Colors.Length);
        Assert.True(Resources.Load<SafeZoneData>("Data/SafeZoneData").GetSafeZone(1).notch);
        Assert.Equal("dev", Resources.Load<BuildSettings>("build_settings").build_env);
        // An error logged while any of the above loaded would fail the test here.
        Assert.DoesNotContain(Application.Log, l => l.StartsWith("Error"));
    }

    [Fact]
    public void StoreCatalogueAnswersByTabIapIdIdGiveAndCustomizationArt()
    {
        // The Powerups tab lists its items in data order.
        Assert.Equal(new[] { "Hint_3", "Ink_3", "Slo_3", "Enlarge_3", "ExtraFluid_3" }, StoreDataDB.ByCategory(StoreCategories.Powerups).Select(s => s.ID));
        Assert.Equal("NoAds", StoreDataDB.ByIAPID("com.example.coffee.noads").ID);
        Assert.Equal(500, StoreDataDB.ByID("Cup_Blue").CostCash);
        Assert.Equal(new[] { "RewardedVideo", "CashPack_Small" }, StoreDataDB.ByGiveAndAmount("Cash", 50).Select(s => s.ID));
        // With the third argument false, the rewarded video is left out and only the paid pack
        // matches.
        Assert.Equal(new[] { "CashPack_Small" }, StoreDataDB.ByGiveAndAmount("Cash", 50, false).Select(s => s.ID));
        Assert.Equal("Store_Face_Cat", StoreDataDB.GetStoreAssetForCustomizationItem("Face_Cat"));
        Assert.Null(StoreDataDB.ByID("Nope"));
    }

    [Fact]
    public void WorldsWrapByIndexAndParseTheirRotation()
    {
        Assert.Equal("World_Diner", WorldDataDB.ByWorldIndex(2).ID);
        Assert.Equal("World_Cafe", WorldDataDB.ByWorldIndex(3).ID);
        // Index 0 wraps round and lands on the same world as index 2.
        Assert.Equal("World_Diner", WorldDataDB.ByWorldIndex(0).ID);
        Assert.Equal(new Vector3(0f, 120f, 0f), WorldDataDB.ByWorldIndex(2).WorldRotationVector);

        // The data's decimal point holds whatever the device's locale.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German formatting uses a comma as its decimal separator, and the data uses commas
        // between components, so parsing has to ignore the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            WorldData world = JsonConvert.DeserializeObject<WorldData>("{\"WorldRotation\": \"0,12.5,-7.25\"}");
            // PostEditorFill turns the WorldRotation string into WorldRotationVector.
            world.PostEditorFill();
            Assert.Equal(new Vector3(0f, 12.5f, -7.25f), world.WorldRotationVector);
        }
        finally
        {
            // Put back in finally, since tests share the process and run one after another.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ChestLootTableGroupsEntriesBySlot()
    {
        ChestData chest = ChestDataDB.Get("StarChest");
        // The loot rows are grouped by slot number, with slots 1 and 2 as keys.
        Assert.Equal(new[] { 1, 2 }, chest.Contents.Keys);
        Assert.Equal(new[] { "Cash", "Powerup_Hint" }, chest.Contents[1].Select(c => c.m_Item));
        Assert.Equal(0.2f, chest.Contents[2][0].m_Chance);
        Assert.Equal(2, chest.Contents[2][1].m_Quantity);
    }

    [Fact]
    public void LevelEndLinePoolsTheGoalTypeWithAny()
    {
        Assert.Equal("LevelEnd_2", LevelEndDataDB.GetData(RequirementType.Coffee, 2).Loc);
        Assert.Equal("End_3", LevelEndDataDB.GetData(RequirementType.Coffee, 3).ID);
        // For Milk at 3, the pool holds both the milk-specific line and the line marked for any
        // goal, so either one may come back.
        Assert.Contains(LevelEndDataDB.GetData(RequirementType.Milk, 3).ID, new[] { "End_3", "End_3_Milk" });
        // Both at 5 has no line, so the lookup returns null.
        Assert.Null(LevelEndDataDB.GetData(RequirementType.Both, 5));
    }

    [Fact]
    public void PropertiesGiveTheirValuesAndDefaultsForUnknownIds()
    {
        Assert.Equal(0.5f, FloatPropertyDB.GetFloat("ExtraInk"));
        // Unknown IDs give 0 for floats, an empty string for strings and null for lists.
        Assert.Equal(0f, FloatPropertyDB.GetFloat("Nope"));
        Assert.Equal("support@example.com", StringPropertyDB.GetString("SupportEmail"));
        Assert.Equal("", StringPropertyDB.GetString("Nope"));
        Assert.Contains("DE", ListPropertyDB.GetList("GDPRCountries"));
        Assert.Null(ListPropertyDB.GetList("Nope"));
    }

    [Fact]
    public void ColourPaletteGivesTheDataColourAndMagentaForAnUnknownId()
    {
        Assert.Equal(new Color(1f, 0.85f, 0.1f, 1f), ColorManager.GetColor("StarActive"));
        Assert.Equal(Color.magenta, ColorManager.GetColor("Nope"));
    }

    [Fact]
    public void TunableValuesPreferTheirAssetAndRefListKeepsIndices()
    {
        SOFloat tunable = new SOFloat(3f);
        Assert.Equal(3f, tunable.Value);
        SOFloatValue asset = ScriptableObject.CreateInstance<SOFloatValue>();
        SetField(typeof(SOValue<float>), asset, "m_Value", 5f);
        SetField(typeof(SOValueRef<SOFloatValue, float>), tunable, "m_Reference", asset);
        // While a reference asset is set, the tunable reads the asset's 5 and not its own 3.
        Assert.Equal(5f, tunable.Value);
        Object.DestroyImmediate(asset);
        // Once the asset is destroyed, Unity's null check treats the reference as missing and the
        // tunable's own 3 comes back.
        Assert.Equal(3f, tunable.Value);

        SORef<SOFloatValue> empty = new SORef<SOFloatValue>();
        // An empty SORef hands out one shared instance named None.
        Assert.Equal("None", empty.Instance.name);
        Assert.Same(empty.Instance, new SORef<SOFloatValue>().Instance);

        RefList<string> list = new RefList<string>(2) { "a", "b" };
        // RemoveAt leaves a hole at 0 and Add fills that hole, so b stays at index 1; GetAt past
        // the end returns null.
        list.RemoveAt(0);
        list.Add("c");
        Assert.Equal(new[] { "c", "b" }, list);
        Assert.Null(list.GetAt(5));
    }

    static void SetField(System.Type type, object target, string name, object value)
    {
        // GetField does not return private fields declared on a base type, so callers pass the
        // type that declares the field, which here is the generic base.
        type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
