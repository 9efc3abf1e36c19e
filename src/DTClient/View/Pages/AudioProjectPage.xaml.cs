using System.Windows.Controls;

namespace DTClient.View.Pages
{
    /// <summary>
    /// Page view of an audio project: the track list and its commands, pauses, CD-Text, the burn device and the linked image options. DataContext: AudioProjectVM.
    /// </summary>
    public partial class AudioProjectPage : UserControl
    {
        public AudioProjectPage()
        {
            InitializeComponent();
        }
    }
}
