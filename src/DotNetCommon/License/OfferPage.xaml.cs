using System.Windows.Controls;
using System.Windows.Navigation;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.License
{
    /// <summary>
    /// View of OfferPageVM: the offer text, shown as plain text, with its buy button and optional
    /// link.
    /// </summary>
    public partial class OfferPage : UserControl
    {
        public OfferPage()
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
