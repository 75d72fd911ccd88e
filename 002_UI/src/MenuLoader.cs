/*
 * On Awake, binds this loader, the background canvas and the menu parent to MenuManager, then
 * registers each GameMenu on active children.
 */
using UnityEngine;

public class MenuLoader : MonoBehaviour, IMenuLoader
{
    [SerializeField] Transform m_MenuParent = null;
    [SerializeField] Canvas m_Background = null;

    void Awake()
    {
        StaticManager<MenuManager>.Instance.BindSceneObjects(this, m_Background, m_MenuParent);
        LoadMenus();
    }

    public void LoadMenus()
    {
        // With no argument, GetComponentsInChildren skips inactive objects, so menus under
        // inactive objects are not registered.
        var allMenus = GetComponentsInChildren<GameMenu>();
        for (int i = 0; i < allMenus.Length; ++i)
        {
            StaticManager<MenuManager>.Instance.RegisterMenu(allMenus[i]);
        }
    }
}
