using System.Windows.Controls;
using System.Windows.Navigation;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.License
{
    /// <summary>
    /// View of LicenseFinishPageVM: the closing thank-you page with the account link.
    /// </summary>
    public partial class LicenseFinishPage : UserControl
    {
        public LicenseFinishPage()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            DSUtils.GoUrl(e.Uri);
            // Handled stops any further navigation of this link once DSUtils.GoUrl has opened it.
            e.Handled = true;
        }
    }
}
