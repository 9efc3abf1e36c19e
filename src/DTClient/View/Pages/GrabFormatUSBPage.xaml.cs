using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Page view of grabbing a USB drive to an image or formatting it. DataContext: GrabFormatUSBVM.
    /// </summary>
    public partial class GrabFormatUSBPage : UserControl
    {
        public GrabFormatUSBPage()
        {
            InitializeComponent();
        }
    }
}
