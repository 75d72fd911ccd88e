/// <summary>
/// The UI scene's object that hands its menus to MenuManager (MenuLoader).
/// </summary>
public interface IMenuLoader
{
}
