using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Page view of writing a bootable image to a USB drive. DataContext: WriteBootImageToUSBVM.
    /// </summary>
    public partial class BootableUSBPage : UserControl
    {
        public BootableUSBPage()
        {
            InitializeComponent();
        }
    }
}
