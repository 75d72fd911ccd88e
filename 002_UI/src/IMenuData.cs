/// <summary>
/// Marker of the data that a menu is opened with (GameMenu&lt;T&gt; takes T as its setup data).
/// </summary>
public interface IMenuData
{
}
