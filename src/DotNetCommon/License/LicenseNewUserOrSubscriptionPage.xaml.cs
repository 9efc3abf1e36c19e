using System.Windows.Controls;

namespace DotNetCommon.License
{
    /// <summary>
    /// View of LicenseNewUserOrSubscriptionVM: the choice between a new user and an existing
    /// licence.
    /// </summary>
    public partial class LicenseNewUserOrSubscriptionPage : UserControl
    {
        public LicenseNewUserOrSubscriptionPage()
        {
            InitializeComponent();
        }
    }
}
