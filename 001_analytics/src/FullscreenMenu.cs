/*
 * Generic menu base that reports the Fullscreen menu type and leaves setup and registration as
 * empty overrides.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Canvas))]
public class FullscreenMenu<T> : GameMenu<T> where T : class, IMenuData
{
    public override MenuManager.MenuTypes MenuType { get { return MenuManager.MenuTypes.Fullscreen; } }
    protected override void OnSetup(T menuData)
    {
    }
    public override void RegisterMenu()
    {
    }
}
