using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;

namespace DotNetCommon.ViewModel.Base
{
    /// <summary>
    /// One entry of a list shown in a page: a value and the text shown for it. The text is either
    /// fixed or a translation id whose text follows the current language.
    /// </summary>
    public class ViewModelItem<T> : NotifyPropertyChangedObject
    {
        private Localizable _name;
        private string _displayName;
        private T _value;

        public ViewModelItem(int translationId, T value)
        {
            _name = new Localizable(translationId);
            _name.PropertyChanged += (s, e) => OnPropertyChanged(nameof(DisplayName));
            _value = value;
        }

        public ViewModelItem(string displayName, T value)
        {
            _displayName = displayName;
            _value = value;
        }

        /// <summary>
        /// Setting a text replaces the translation id the item was made with.
        /// </summary>
        public string DisplayName
        {
            get => _name != null ? _name.ToString() : _displayName;
            set
            {
                _name = null;
                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
