/*
 * Code-behind for the trial welcome page. When it loads, it focuses the close button that fits the
 * bound license kind.
 */
using System.Windows;
using System.Windows.Controls;

namespace DotNetCommon.License {
    public partial class LicenseWelcomeTrialPage : UserControl {
        public LicenseWelcomeTrialPage() {
            InitializeComponent();
            Loaded += (object sender, RoutedEventArgs args) => {
                // DataContext must already be a LicensePage when Loaded fires. Subscription
                // licenses get SubscriptionCloseBtn and all others get CloseBtn.
                if (((LicensePage)DataContext).IsSubscriptionLicense) {
                    SubscriptionCloseBtn.Focus();
                    return;
                } else {
                    CloseBtn.Focus();
                }
            };
        }
    }
}
