/*
 * Code-behind for the update-available page. Apart from loading its XAML, it only passes each
 * clicked hyperlink's Uri to DSUtils.GoUrl.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.License {
    /// <summary>
    /// Interaction logic for UpdateAvailablePage.xaml
    /// </summary>
    public partial class UpdateAvailablePage : UserControl {
        public UpdateAvailablePage() {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            DSUtils.GoUrl(e.Uri);
            // Marking the event handled stops the RequestNavigate routed event from bubbling
            // further.
            e.Handled = true;
        }
    }
}
