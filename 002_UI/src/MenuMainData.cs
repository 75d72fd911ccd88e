/// <summary>
/// Empty menu data; it carries no values.
/// </summary>
public class MenuMainData : IMenuData
{
}
