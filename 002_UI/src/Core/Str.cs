using System.Text;

namespace Core
{
    /// <summary>
    /// String helpers. Add and AddLine append to one shared builder that Finish returns and empties.
    /// </summary>
    public static class Str
    {
        public const string EMPTY = "";

        private static readonly StringBuilder s_Builder = new StringBuilder();

        /// <summary>
        /// Joins the parts at once, without the shared builder, so it may be called while Add is in
        /// progress. A null part adds nothing.
        /// </summary>
        public static string Build(params string[] parts)
        {
            return string.Concat(parts);
        }

        public static void Add(params string[] parts)
        {
            foreach (string part in parts)
            {
                s_Builder.Append(part);
            }
        }

        public static void AddLine(params string[] parts)
        {
            Add(parts);
            s_Builder.Append('\n');
        }

        public static string Finish()
        {
            string text = s_Builder.ToString();
            s_Builder.Clear();
            return text;
        }

        public static bool IsEmpty(string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static bool Equals(string a, string b)
        {
            return string.Equals(a, b);
        }
    }
}
