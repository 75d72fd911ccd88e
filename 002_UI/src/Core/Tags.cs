namespace Core
{
    /// <summary>
    /// GameObject tags named in code.
    /// </summary>
    public static class Tags
    {
        public const string HINT = "hint";
    }
}
