using System;

namespace JalraLia.NET.Common.Localization
{
    /// <summary>
    /// Looks up texts of the current language by their numeric id. The framework does not know
    /// where the texts come from: the application sets StringProvider at start, before the first
    /// lookup, to a function that asks its language manager.
    /// </summary>
    public static class DTLocalization
    {
        /// <summary>
        /// Returns the text of the current language for an id. Set once by the application.
        /// </summary>
        public static Func<int, string> StringProvider;

        public static string GetString(int id)
        {
            return StringProvider(id);
        }

        /// <summary>
        /// The same lookup; with replaceLineBreaks the escaped line breaks of the language file
        /// (a backslash followed by n) become real line breaks, as message box texts need them.
        /// </summary>
        public static string GetString(int id, bool replaceLineBreaks)
        {
            string text = GetString(id);
            if (replaceLineBreaks && text != null)
                text = text.Replace("\\n", Environment.NewLine);
            return text;
        }

        public static string GetString(DTStringID id)
        {
            return GetString((int)id);
        }
    }
}
