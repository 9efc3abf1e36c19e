using System.Windows;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.Base;

namespace DotNetCommon.View.SecondaryWindows
{
    /// <summary>
    /// Asks for the password of a protected image or device. After ShowDialog, WindowResult is OK
    /// when the user confirmed, and Password holds what was typed.
    /// </summary>
    public partial class DevicePasswordRequest : BaseSecondaryWindow
    {
        public string Password = "";

        public DevicePasswordRequest()
        {
            InitializeComponent();
            imagePasswordBox.Focus();
        }

        /// <summary>
        /// Shows the dialog on the UI thread, owned by the main window, and returns the typed
        /// password, or null when the dialog closes without OK.
        /// </summary>
        public static string RequestPassword()
        {
            string password = null;
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                var dialog = new DevicePasswordRequest();
                dialog.Owner = Application.Current.MainWindow;
                dialog.ShowDialog();
                if (dialog.WindowResult == MessageBoxResult.OK)
                {
                    password = dialog.Password;
                }
            });
            return password;
        }

        /// <summary>
        /// Shows the given text (the image path with its prompt) in place of the generic prompt
        /// line.
        /// </summary>
        public string ImagePath
        {
            set
            {
                PassBlockText.Visibility = Visibility.Collapsed;
                ImagePathText.Visibility = Visibility.Visible;
                ImagePathText.Text = value;
            }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            Password = imagePasswordBox.Password;
        }

        protected override void OkButton_Click(object sender, RoutedEventArgs e)
        {
            WindowResult = MessageBoxResult.OK;
            Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            WindowResult = MessageBoxResult.Cancel;
            Close();
        }
    }
}
