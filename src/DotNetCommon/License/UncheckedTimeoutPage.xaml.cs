/*
 * Code-behind for the license timeout page. On load it focuses RetryBtn, and it passes each
 * clicked hyperlink's Uri to DSUtils.GoUrl.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.License {
    public partial class UncheckedTimeoutPage : UserControl {
        public UncheckedTimeoutPage() {
            InitializeComponent();
            Loaded += (object sender, RoutedEventArgs args) => { RetryBtn.Focus(); };
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            DSUtils.GoUrl(e.Uri);
            // Marking the event handled stops the RequestNavigate routed event from bubbling
            // further.
            e.Handled = true;
        }
    }
}
