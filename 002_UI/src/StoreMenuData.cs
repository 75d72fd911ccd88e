/// <summary>
/// Store menu data holding the tab to open first and an initialization flag.
/// </summary>
public class StoreMenuData : IMenuData
{
    public int m_StartingTab;
    public bool m_Inited;
}
