using System;

namespace JalraLia.NET.Common.Localization
{
    /// <summary>
    /// Tells every listener that the language has changed.
    /// </summary>
    public class TranslationManager
    {
        private static readonly TranslationManager _instance = new TranslationManager();

        private TranslationManager()
        {
        }

        public static TranslationManager Instance
        {
            get { return _instance; }
        }

        public event EventHandler LanguageChanged;
    }
}
