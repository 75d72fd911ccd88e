/// <summary>
/// A menu that MenuManager updates every frame while it is open, in front or backgrounded
/// (GameMenu&lt;T&gt;.Update is sealed).
/// </summary>
public interface IMenuUpdateHandler
{
    void OnUpdate();
}
