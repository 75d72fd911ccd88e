using UnityEngine;

/// <summary>
/// A menu shown over the others, with the shared popup background behind it; the menu under it
/// stays in view. Its setup and registration do nothing.
/// </summary>
public class PopupMenu<T> : GameMenu<T> where T : class, IMenuData
{
    public override MenuManager.MenuTypes MenuType { get { return MenuManager.MenuTypes.Popup; } }
    protected override void OnSetup(T menuData)
    {
    }
    public override void RegisterMenu()
    {
    }
}
