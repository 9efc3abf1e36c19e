using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Encrypted container page; its DataContext is the wizard's CreateTrueCryptVM.
    /// </summary>
    public partial class TrueCryptPage : UserControl
    {
        public TrueCryptPage()
        {
            InitializeComponent();
        }
    }
}
