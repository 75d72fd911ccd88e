using I2.Loc;

/// <summary>
/// Text in the current language. Arguments fill the term's {0}, {1}... places. A key with no term
/// is shown as it is.
/// </summary>
public static class LocUtil
{
    public static string Localize(string key, params object[] args)
    {
        string text = LocalizationManager.GetTranslation(key) ?? key;
        if (args.Length > 0)
        {
            text = string.Format(text, args);
        }
        return text;
    }
}
