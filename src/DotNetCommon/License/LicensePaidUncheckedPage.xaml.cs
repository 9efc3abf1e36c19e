using System.Windows.Controls;

namespace DotNetCommon.License
{
    /// <summary>
    /// View of LicensePaidUncheckedPageVM: a paid licence that could not be checked.
    /// </summary>
    public partial class LicensePaidUncheckedPage : UserControl
    {
        public LicensePaidUncheckedPage()
        {
            InitializeComponent();
        }
    }
}
