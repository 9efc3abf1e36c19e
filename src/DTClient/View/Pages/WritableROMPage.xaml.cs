using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Page view of creating a writable virtual disc image. DataContext: WritableROMVM.
    /// </summary>
    public partial class WritableROMPage : UserControl
    {
        public WritableROMPage()
        {
            InitializeComponent();
        }
    }
}
