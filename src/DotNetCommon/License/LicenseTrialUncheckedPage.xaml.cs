/*
 * Code-behind for the trial-unchecked page; it only moves focus to the close button once the page
 * has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace DotNetCommon.License
{
    public partial class LicenseTrialUncheckedPage : UserControl
    {
        public LicenseTrialUncheckedPage()
        {
            InitializeComponent();

            Loaded += (sender, args) => CloseBtn.Focus();
        }
    }
}
