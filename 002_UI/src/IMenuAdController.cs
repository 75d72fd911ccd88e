/// <summary>
/// A menu that decides the banner ads while it is the frontmost such menu; MenuManager calls
/// SetBannerAdState whenever it becomes so.
/// </summary>
public interface IMenuAdController
{
    void SetBannerAdState();
}
