using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Page view of the image editor's start: create a new image or edit an existing one. DataContext: EditImageSelectModeVM.
    /// </summary>
    public partial class EditImageSelectModePage : UserControl
    {
        public EditImageSelectModePage()
        {
            InitializeComponent();
        }
    }
}
