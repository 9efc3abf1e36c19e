using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Page view of writing password protected data to a USB drive: drive, file system, password and the linked data project. DataContext: ProtectUSBVM.
    /// </summary>
    public partial class ProtectUSBPage : UserControl
    {
        public ProtectUSBPage()
        {
            InitializeComponent();
        }
    }
}
