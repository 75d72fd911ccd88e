/// <summary>
/// An empty menu data type and a popup whose setup only calls the base setup.
/// </summary>
public class LanguagesMenuData : IMenuData
{
}
public class MenuLanguages : PopupMenu<LanguagesMenuData>
{
    protected override void OnSetup(LanguagesMenuData menuData)
    {
        base.OnSetup(menuData);
    }
}
