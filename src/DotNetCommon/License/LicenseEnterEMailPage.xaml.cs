using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace DotNetCommon.License
{
    /// <summary>
    /// View of LicenseEnterEMailPageVM: serial and e-mail entry for the activation.
    /// </summary>
    public partial class LicenseEnterEMailPage : UserControl
    {
        public LicenseEnterEMailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Typed text reaches the serial box only when the page view model allows each of its
        /// characters in a serial.
        /// </summary>
        private void SerialNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var page = DataContext as LicenseEnterEMailPageVM;
            if (page != null)
            {
                e.Handled = !e.Text.All(page.IsAllowedCharForSerialNumber);
            }
        }
    }
}
