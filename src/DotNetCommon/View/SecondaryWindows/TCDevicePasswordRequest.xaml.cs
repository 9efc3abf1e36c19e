/*
 * A modal dialog that asks for a device password, key files, or both. The OK button is enabled as
 * soon as either a password is typed or at least one key file is listed. RequestPassword builds
 * the dialog on the main dispatcher with the main window as owner, and turns the result into the
 * typed password or null. The embedded key file list is available to callers through
 * GetKeyFileListControl.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DotNetCommon.ViewModel.SecondaryWindows;
using DotNetCommon.View.Controls;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.Base;
using JalraLia.NET.Common.Utils.Clases;

namespace DotNetCommon.View.SecondaryWindows
{
    /// <summary>
    /// Interaction logic for TCDevicePasswordRequest.xaml
    /// </summary>
    public partial class TCDevicePasswordRequest : BaseSecondaryWindow
    {
        /// <summary>
        /// Mirrors the password box on every change, so it holds the last typed text even when the
        /// dialog is cancelled.
        /// </summary>
        public string Password = "";

        public TCDevicePasswordRequest()
        {
            InitializeComponent();
            imagePasswordBox.Focus();
            // Hooked on the preview event so that Enter is caught before any child control can
            // consume it.
            PreviewKeyDown += Window_KeyDown;
            // Called once to copy the empty password and set the starting state of the OK button,
            // which is disabled while both inputs are empty.
            PasswordBox_PasswordChanged(null, null);

            KeyFilesListControlVM datContext = keyFilesList.DataContext as KeyFilesListControlVM;
            if(datContext != null)
            {
                // Any change to the key file list re-checks the OK button, because a key file
                // alone is enough to confirm.
                datContext.KeyFilesItemsControlCollection.CollectionChanged += (sender, args) => UpdateOkButton();
            }
        }

        /// <summary>
        /// OK gives the typed password, which can be empty when only key files were chosen. Any
        /// other close gives null. The lambda writes the captured local that is returned.
        /// </summary>
        public static string RequestPassword()
        {
            var password = "";
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                TCDevicePasswordRequest dialog = new TCDevicePasswordRequest();
                dialog.Owner = Application.Current.MainWindow;
                dialog.ShowDialog();
                if (dialog.WindowResult == MessageBoxResult.OK)
                {
                    password = dialog.Password;
                }
                else
                {
                    password = null;
                }
            });
            return password;
        }

        public KeyFilesListControl GetKeyFileListControl()
        {
            return keyFilesList;
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            Password = imagePasswordBox.Password;
            UpdateOkButton();
        }

        private void UpdateOkButton()
        {
            KeyFilesListControlVM datContext = keyFilesList.DataContext as KeyFilesListControlVM;

            // With no view model, the lifted comparison null > 0 is false, so only a non-empty
            // password enables OK.
            if (imagePasswordBox.Password.Length > 0 || datContext?.KeyFilesItemsControlCollection.Count > 0)
            {
                OkButton.IsEnabled = true;
            }
            else
            {
                OkButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Write-only. Setting it hides the default prompt text and shows the given path in its
        /// place.
        /// </summary>
        public string ImagePath
        {
            set
            {
                PassBlockText.Visibility = Visibility.Hidden;
                ImagePathText.Visibility = Visibility.Visible;
                ImagePathText.Text = value;
            }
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

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter confirms with OK and closes the window, and it is marked handled so it goes no
            // further.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                WindowResult = MessageBoxResult.OK;
                Close();
            }
        }
    }
}
