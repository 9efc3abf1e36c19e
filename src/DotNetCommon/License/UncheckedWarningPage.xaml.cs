/*
 * A license warning page whose only code-behind behavior is moving keyboard focus to CloseBtn once
 * the page has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace DotNetCommon.License {
    /// <summary>
    /// Interaction logic for UncheckedWarningPage.xaml
    /// </summary>
    public partial class UncheckedWarningPage : UserControl {
        public UncheckedWarningPage() {
            InitializeComponent();
            Loaded += (object sender, RoutedEventArgs args) => { CloseBtn.Focus(); };
        }
    }
}
