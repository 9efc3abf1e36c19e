using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Virtual hard disk page; its DataContext is the wizard's CreateVHDVM.
    /// </summary>
    public partial class VHDPage : UserControl
    {
        public VHDPage()
        {
            InitializeComponent();
        }
    }
}
