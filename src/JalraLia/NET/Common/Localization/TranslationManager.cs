using System;

namespace JalraLia.NET.Common.Localization
{
    /// <summary>
    /// Tells every listener that the language has changed. The application calls
    /// OnLanguageChanged after it has switched its language manager to the new language file.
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

        /// <summary>
        /// Raises LanguageChanged, so texts shown from DTLocalization are read again.
        /// </summary>
        public void OnLanguageChanged()
        {
            LanguageChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
