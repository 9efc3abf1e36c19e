using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// RAM disk page; its DataContext is the wizard's CreateRAMDiscVM.
    /// </summary>
    public partial class RAMDiscPage : UserControl
    {
        public RAMDiscPage()
        {
            InitializeComponent();
        }
    }
}
