using System.Windows;
using System.Windows.Controls;

namespace DotNetCommon.License
{
    /// <summary>
    /// View of LicenseInfoPageVM: the licence state with serial and hardware ID, and the steps to
    /// change, buy or recheck the licence.
    /// </summary>
    public partial class LicenseInfoPage : UserControl
    {
        public LicenseInfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page view model offers the online recheck as a method, not as a command.
        /// </summary>
        private void RefreshActivation_Click(object sender, RoutedEventArgs e)
        {
            ((LicenseInfoPageVM)DataContext).OnRefreshActivation();
        }
    }
}
