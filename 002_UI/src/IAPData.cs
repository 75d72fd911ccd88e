using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
public class IAPData : Data
{
    [JsonProperty("ProductID")]
    public string ProductID { get; private set; }
}

public class IAPDataDB : DataBase<IAPData, IAPDataDB>
{
    /// <summary>
    /// Null when no record sells that product.
    /// </summary>
    public static IAPData ByProductID(string productID)
    {
        foreach (IAPData d in IAPDataDB.GetValues())
        {
            if (d.ProductID == productID)
            {
                return d;
            }
        }

        return null;
    }

    /// <summary>
    /// The product ids for the billing manager to set up.
    /// </summary>
    public static List<string> GetIAPSForManager()
    {
        List<string> products = new List<string>();
        foreach (IAPData d in IAPDataDB.GetValues())
        {
            products.Add(d.ProductID);
        }

        return products;
    }
}
