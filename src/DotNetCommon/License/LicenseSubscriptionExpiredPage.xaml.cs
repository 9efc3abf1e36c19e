/*
 * Code-behind for the subscription-expired license page: it focuses the close button once loaded
 * and opens hyperlinks in the browser.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.License
{
    public partial class LicenseSubscriptionExpiredPage : UserControl
    {
        public LicenseSubscriptionExpiredPage()
        {
            InitializeComponent();

            // Waits for Loaded so the button is in the visual tree and can take focus.
            Loaded += (sender, args) => CloseBtn.Focus();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            DSUtils.GoUrl(e.Uri);
            // Marks the event handled so the hyperlink does not also try to navigate by itself.
            e.Handled = true;
        }
    }
}
