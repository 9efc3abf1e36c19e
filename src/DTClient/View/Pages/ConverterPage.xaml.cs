using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Convert images page; its DataContext is the wizard's ConverterParamsVM.
    /// </summary>
    public partial class ConverterPage : UserControl
    {
        public ConverterPage()
        {
            InitializeComponent();
        }
    }
}
