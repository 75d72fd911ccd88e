/// <summary>
/// The sugar cube. A cup that catches it gives the level's fourth star and hides it (Mug); LevelManager
/// marks a level holding one as a sugar level.
/// </summary>
public class BonusItem : LevelObject
{
    /// <summary>
    /// Shows the cube again for the replay, back where it started.
    /// </summary>
    public override void Reset()
    {
        gameObject.SetActive(true);
        base.Reset();
    }
}
