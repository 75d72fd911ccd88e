/// <summary>
/// One instance of a data table for the session, typed as the table itself so its static helpers
/// can reach the caches it keeps.
/// </summary>
public class DBSingleton<TDB> where TDB : class, new()
{
    static TDB s_Instance;

    public static TDB Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new TDB();
            }
            return s_Instance;
        }
    }
}
