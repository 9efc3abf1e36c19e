using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Page view of a data project: the project tree and its commands, the target disc or burn device, boot options and the linked image options. DataContext: WriteDataProjectVM.
    /// </summary>
    public partial class DataProjectPage : UserControl
    {
        public DataProjectPage()
        {
            InitializeComponent();
        }
    }
}
