using System.Globalization;
using System.Text.RegularExpressions;
using JalraLia.NET.Common.Utils.Clases;

namespace JalraLia.NET.Common.Localization
{
    /// <summary>
    /// A text given by its translation id in the current language. TranslationId 0 is
    /// the empty text and -1 shows Value as it was set. A FormatString fills the placeholder of
    /// the translated text, for example "There are %li errors." with "3"; IsUpperCase shows it in
    /// capitals.
    /// </summary>
    public class Localizable : NotifyPropertyChangedObject
    {
        /// <summary>
        /// The first printf-style field ("%d", "%li", "%s", ...) or "{0}" of a translated text.
        /// </summary>
        private static readonly Regex PlaceholderRegex = new Regex(@"\{0\}|%[-+ #0]*\d*(?:\.\d+)?(?:I64|ll|l|h)?[diouxXsScfgeE]");

        private int _translationId;
        private string _value;
        private string _formatString;
        private bool _isUpperCase;

        public Localizable()
        {
        }

        public Localizable(int translationId) : this()
        {
            _translationId = translationId;
        }

        public int TranslationId
        {
            get { return _translationId; }
            set
            {
                if (_translationId == value) return;
                _translationId = value;
                OnPropertyChanged(nameof(TranslationId));
                OnPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// The shown text: empty for id 0, the text set here for id -1, and otherwise the
        /// translation of the current language with FormatString filled in (in capitals with
        /// IsUpperCase).
        /// </summary>
        public string Value
        {
            get
            {
                if (_translationId == 0)
                    return string.Empty;
                if (_translationId == -1)
                    return _value;
                string text = DTLocalization.GetString(_translationId);
                if (_formatString != null && text != null)
                    text = PlaceholderRegex.Replace(text, _formatString.Replace("$", "$$"), 1);
                if (_isUpperCase && text != null)
                    text = text.ToUpper(CultureInfo.CurrentUICulture);
                return text;
            }
            set
            {
                if (_value == value) return;
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public string FormatString
        {
            get { return _formatString; }
            set
            {
                if (_formatString == value) return;
                _formatString = value;
                OnPropertyChanged(nameof(FormatString));
                OnPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Shows the text in capitals, as page titles are.
        /// </summary>
        public bool IsUpperCase
        {
            get { return _isUpperCase; }
            set
            {
                if (_isUpperCase == value) return;
                _isUpperCase = value;
                OnPropertyChanged(nameof(IsUpperCase));
                OnPropertyChanged(nameof(Value));
            }
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
