/*
 * A XAML markup extension that supplies one shared multi-value converter, which shows an element
 * only when the first two bound values are equal.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace JalraLia.NET.Common.Utils.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class SortByToVisibilityMultiConverter : MarkupExtension, IMultiValueConverter
    {
        #region Members
        private static SortByToVisibilityMultiConverter _converter = null;
        #endregion Members

        #region Methods
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new SortByToVisibilityMultiConverter());
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            // Static object.Equals treats two nulls as equal and compares boxed values by type and
            // content, so a boxed int 1 never equals an enum member whose value is 1. Values past
            // index 1 are ignored.
            if (Equals(values[0], values[1]))
            {
                result = Visibility.Visible;
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotSupportedException();
        }
        #endregion Methods
    }
}
