using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Page view of making an image from a disc: source device, speed, image path and type, and the advanced grab options. DataContext: MakeDiscImageVM.
    /// </summary>
    public partial class GrabDiscPage : UserControl
    {
        public GrabDiscPage()
        {
            InitializeComponent();
        }
    }
}
