using JalraLia.NET.Common.Localization;

namespace DotNetCommon.ViewModel.Base
{
    /// <summary>
    /// A selectable list entry with a second, descriptive text, such as an option shown as a radio
    /// button with an explanation below it.
    /// </summary>
    public class ViewModelItemWithDescription<T> : ViewModelItem<T>
    {
        private readonly Localizable _description;
        private bool _isSelected;

        public ViewModelItemWithDescription(int translationId, int descriptionTranslationId, T value) : base(translationId, value)
        {
            _description = new Localizable(descriptionTranslationId);
            _description.PropertyChanged += (s, e) => OnPropertyChanged(nameof(Description));
        }

        public string Description => _description.ToString();

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
