/*
 * Describes chests read from JSON as parallel lists of slot, item, chance and quantity, which
 * PostEditorFill joins by index into ChestContent entries grouped by slot in Contents. ChestDataDB
 * serves these records through the shared DataBase lookup.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ChestContent
{
    public int m_Slot;//もらえる場所
    public string m_Item;//もらうもの
    public float m_Chance;//抽選確率。全体の合計が1うらえになるように設定。
    public int m_Quantity;//個数
}

[System.Serializable]
public class ChestData : Data
{
    [JsonProperty("Type")]
    public ChestType Type { get; private set; }

    [JsonProperty("OpenAmount")]
    public int OpenAmount { get; private set; }

    [JsonProperty("Name")]
    public string Name { get; private set; }

    [JsonProperty("Image")]
    public string Image { get; private set; }

    [JsonProperty("ContentSlot")]
    public List<int> ContentSlot { get; private set; }

    [JsonProperty("Item")]
    public List<string> Item { get; private set; }

    [JsonProperty("Chance")]
    public List<float> Chance { get; private set; }

    [JsonProperty("Quantity")]
    public List<int> Quantity { get; private set; }

    [JsonProperty("Contents")]
    public Dictionary<int, List<ChestContent>> Contents { get; private set; }

    public override void PostEditorFill()
    {
        // Item, Chance and Quantity must each hold at least ContentSlot.Count entries, because
        // index i reads all four lists. For example, ContentSlot [0, 0, 1] yields Contents {0: two
        // entries, 1: one entry}.
        for (int i = 0; i < ContentSlot.Count; i++)
        {
            ChestContent cp = new ChestContent();
            cp.m_Slot = ContentSlot[i];
            cp.m_Item = Item[i];
            cp.m_Chance = Chance[i];
            cp.m_Quantity = Quantity[i];

            // The dictionary is created only once the first entry is built, so an empty
            // ContentSlot leaves Contents as it was deserialized.
            if (Contents == null)
            {
                Contents = new Dictionary<int, List<ChestContent>>();
            }
            if (!Contents.ContainsKey(cp.m_Slot))
            {
                Contents.Add(cp.m_Slot, new List<ChestContent>());
            }
            Contents[cp.m_Slot].Add(cp);
        }
    }
}

public class ChestDataDB : DataBase<ChestData, ChestDataDB>
{

}
