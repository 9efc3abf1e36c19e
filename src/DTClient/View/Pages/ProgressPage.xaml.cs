using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Progress page shared by the wizards; its DataContext is the wizard's ProgressPageVM.
    /// </summary>
    public partial class ProgressPage : UserControl
    {
        public ProgressPage()
        {
            InitializeComponent();
        }
    }
}
