using System.ComponentModel;
using System.Windows;

namespace JalraLia.NET.Common.View.SecondaryWindows.Base
{
    /// <summary>
    /// Base of the application's dialogs. WindowResult tells the opener which button closed the
    /// dialog (None when it was closed otherwise); the dialog can serve as its own binding source.
    /// </summary>
    public class BaseSecondaryWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public MessageBoxResult WindowResult { get; protected set; } = MessageBoxResult.None;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Closes the dialog with OK. Dialogs that check or save their input first override it.
        /// </summary>
        protected virtual void OkButton_Click(object sender, RoutedEventArgs e)
        {
            WindowResult = MessageBoxResult.OK;
            Close();
        }
    }
}
