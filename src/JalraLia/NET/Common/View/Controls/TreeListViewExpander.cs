using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace JalraLia.NET.Common.View.Controls
{
    /// <summary>
    /// The expand/collapse toggle placed in the first cell of a TreeListView row. It opens and
    /// closes the row it sits in, is indented by the row's depth, and is hidden (keeping its
    /// space) for rows without children.
    /// </summary>
    public class TreeListViewExpander : ToggleButton
    {
        private const double IndentPerLevel = 16;

        static TreeListViewExpander()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListViewExpander), new FrameworkPropertyMetadata(typeof(TreeListViewExpander)));
        }

        public TreeListViewExpander()
        {
            Loaded += (sender, args) => AttachToRow();
        }

        private void AttachToRow()
        {
            TreeViewItem row = null;
            int level = -1;
            for (DependencyObject element = VisualTreeHelper.GetParent(this); element != null && !(element is TreeView); element = VisualTreeHelper.GetParent(element))
            {
                if (element is TreeViewItem item)
                {
                    if (row == null)
                        row = item;
                    level++;
                }
            }
            if (row == null)
                return;

            SetBinding(IsCheckedProperty, new Binding(nameof(TreeViewItem.IsExpanded)) { Source = row, Mode = BindingMode.TwoWay });
            SetBinding(VisibilityProperty, new Binding(nameof(TreeViewItem.HasItems)) { Source = row, Converter = new HasItemsToVisibilityConverter() });
            Margin = new Thickness(level * IndentPerLevel, 0, 0, 0);
        }

        private class HasItemsToVisibilityConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return (bool)value ? Visibility.Visible : Visibility.Hidden;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
