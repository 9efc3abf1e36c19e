/*
 * Code-behind of a wizard page view that only loads its markup; LicenseWizardVM.ShowPage sets its
 * view model as DataContext.
 */
using System.Windows.Controls;

namespace DotNetCommon.License
{
    /// <summary>
    /// View of LicenseRegisterSubscriptionEMailPageVM.
    /// </summary>
    public partial class LicenseRegisterSubscriptionEMailPage : UserControl
    {
        public LicenseRegisterSubscriptionEMailPage()
        {
            // Builds the controls from the XAML; DataContext is set only after the constructor
            // returns.
            InitializeComponent();
        }
    }
}
