using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Burn image page; its DataContext is the wizard's BurnImageVM.
    /// </summary>
    public partial class BurnImagePage : UserControl
    {
        public BurnImagePage()
        {
            InitializeComponent();
        }
    }
}
