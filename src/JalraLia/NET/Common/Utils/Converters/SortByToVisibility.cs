/*
 * A XAML markup extension and one-way converter that shows an element only when the bound string
 * names the same SortBy member as the converter parameter. ProvideValue hands out one lazily
 * created shared instance, and Convert parses both sides into SortBy before comparing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DotNetCommon.Enums;

namespace JalraLia.NET.Common.Utils.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class SortByToVisibility : MarkupExtension, IValueConverter
    {
        #region Members
        /// <summary>
        /// Shared by every XAML use of the extension; created on the first ProvideValue call.
        /// </summary>
        private static SortByToVisibility _converter = null;
        #endregion Members

        #region Methods
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new SortByToVisibility());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must already be a SortBy and the value a string; both go through
            // ToString and Enum.TryParse, so a numeric string such as "0" matches the member whose
            // value is 0.
            if (value is string == true &&
                parameter is SortBy  &&
                Enum.TryParse(parameter.ToString(), out SortBy parameterAsSortBy) == true &&
                Enum.TryParse(value.ToString(), out SortBy valueAsSortBy)  == true)
            {
                return parameterAsSortBy == valueAsSortBy ? Visibility.Visible : Visibility.Collapsed;
            }

            // Null, a non-string value, a non-SortBy parameter or an unparseable string all fall
            // through to Collapsed.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotImplementedException();
        }
        #endregion Methods
    }
}
