using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Page view of the image options (path, type, compression, splitting, password), embedded by the data and audio project pages. DataContext: EditImageAdvancedOptionsVM.
    /// </summary>
    public partial class EditImageAdvancedOptionsPage : UserControl
    {
        public EditImageAdvancedOptionsPage()
        {
            InitializeComponent();
        }
    }
}
