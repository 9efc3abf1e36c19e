using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Erase disc page; its DataContext is the wizard's EraseDiscVM.
    /// </summary>
    public partial class EraseDiscPage : UserControl
    {
        public EraseDiscPage()
        {
            InitializeComponent();
        }
    }
}
