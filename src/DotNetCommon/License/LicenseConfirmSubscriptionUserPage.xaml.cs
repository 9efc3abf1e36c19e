using System.Windows.Controls;

namespace DotNetCommon.License
{
    /// <summary>
    /// View of LicenseConfirmSubscriptionUserPageVM: recheck once the user is confirmed, or enter
    /// the licence again.
    /// </summary>
    public partial class LicenseConfirmSubscriptionUserPage : UserControl
    {
        public LicenseConfirmSubscriptionUserPage()
        {
            InitializeComponent();
        }
    }
}
