/// <summary>
/// The store tab a StoreData row is listed under.
/// </summary>
public enum StoreCategories
{
    Featured,
    Cash,
    Powerups,
    Cup,
    Face,
    Pen
}
