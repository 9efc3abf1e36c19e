/*
 * Code-behind for the trial-warning page, which opens hyperlink targets through DSUtils.GoUrl
 * instead of navigating inside the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.License
{
    public partial class LicenseTrialWarningPage : UserControl
    {
        public LicenseTrialWarningPage()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            DSUtils.GoUrl(e.Uri);
            // Marks the event handled so the hyperlink's own navigation does not run as well.
            e.Handled = true;
        }
    }
}
