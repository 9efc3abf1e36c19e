using System.Windows;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.View.SecondaryWindows
{
    /// <summary>
    /// Asks what to do with an item whose name is already taken: replace it or keep (leave) the
    /// existing one, once or for all remaining clashes. Its markup is AddReplaceDialogForAllTasks.xaml,
    /// next to the AddReplaceResult it returns.
    /// </summary>
    public partial class AddReplaceDialog : Window
    {
        /// <summary>
        /// Stays None when the dialog is cancelled or closed without a choice.
        /// </summary>
        private AddReplaceResult _result = AddReplaceResult.None;

        private AddReplaceDialog(string fileName, bool showMultiple, bool canLeave)
        {
            InitializeComponent();
            MessageText.Text = showMultiple
                ? fileName + " and other items with the same names already exist. Replace them?"
                : fileName + " already exists. Replace it?";
            // Without the leave choice only replace or cancel remain.
            LeaveButton.Visibility = canLeave ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the dialog modally over owner, on the UI thread, and returns the user's choice:
        /// Replace or Leave, their All forms when the apply-to-all box is ticked, or None when the
        /// dialog is cancelled or closed. showMultiple words the question for several items;
        /// canLeave offers the keep-existing choice.
        /// </summary>
        public static AddReplaceResult Show(Window owner, string fileName, bool showMultiple, bool canLeave)
        {
            var result = AddReplaceResult.None;
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                var dialog = new AddReplaceDialog(fileName, showMultiple, canLeave);
                dialog.Owner = owner;
                dialog.ShowDialog();
                result = dialog._result;
            });
            return result;
        }

        private void ReplaceButton_Click(object sender, RoutedEventArgs e)
        {
            _result = ApplyToAllCheckBox.IsChecked == true ? AddReplaceResult.ReplaceAll : AddReplaceResult.Replace;
            Close();
        }

        private void LeaveButton_Click(object sender, RoutedEventArgs e)
        {
            _result = ApplyToAllCheckBox.IsChecked == true ? AddReplaceResult.LeaveAll : AddReplaceResult.Leave;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _result = AddReplaceResult.None;
            Close();
        }
    }
}
