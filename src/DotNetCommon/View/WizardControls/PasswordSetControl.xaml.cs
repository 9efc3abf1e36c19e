/*
 * Keeps two password boxes in step with an IPasswordSetModel found in DataContext. Change handlers
 * push each box's text into the model's Password or PasswordConfirm. On Loaded the boxes are
 * filled from the model, or emptied when there is none. Unchecking the protect checkbox empties
 * both boxes and the matching model values.
 */
using System.Windows;
using System.Windows.Controls;
using JalraLia.NET.Common.Interfaces;
using DotNetCommon.View.Controls;

namespace DotNetCommon.View.WizardControls
{
    /// <summary>
    /// Interaction logic for PasswordSetControl.xaml
    /// </summary>
    public partial class PasswordSetControl
    {
        /// <summary>
        /// Registered under the name "MaxLength" with a default of 32.
        /// </summary>
        public static readonly DependencyProperty MaxLegthProperty =
          DependencyProperty.Register("MaxLength", typeof(int), typeof(PasswordSetControl), new PropertyMetadata(32));

        public int MaxLength
        {
            get { return (int)GetValue(MaxLegthProperty); }
            set { SetValue(MaxLegthProperty, value); }
        }

        /// <summary>
        /// This is evaluated on every access and is null when DataContext is unset or not an
        /// IPasswordSetModel, so every handler checks it first.
        /// </summary>
        private IPasswordSetModel _dataContext
        {
            get { return DataContext as IPasswordSetModel; }
        }

        public PasswordSetControl()
        {
            InitializeComponent();

            tbPassword.Password = "";
            tbPasswordConfirm.Password = "";
            Loaded += OnLoaded;
        }

        /// <summary>
        /// With a model, the boxes are loaded from the model's current values rather than cleared.
        /// Only without a model are they set to empty.
        /// </summary>
        private void ClearPasswords()
        {
            if (_dataContext == null)
            {
                tbPassword.Password = "";
                tbPasswordConfirm.Password = "";
                return;
            }

            tbPassword.Password = _dataContext.Password;
            tbPasswordConfirm.Password = _dataContext.PasswordConfirm;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            ClearPasswords();
        }

        private void tbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (_dataContext != null)
            {
                _dataContext.Password = tbPassword.Password;
            }
        }

        private void tbPassword_PasswordConfirmationChanged(object sender, RoutedEventArgs e)
        {
            if (_dataContext != null)
            {
                _dataContext.PasswordConfirm = tbPasswordConfirm.Password;
            }
        }

        /// <summary>
        /// The early return fires while the checkbox is checked, so the reset below runs only on
        /// uncheck, or when the sender is not a CheckBox.
        /// </summary>
        private void chkProtectWithPassword_Checked(object sender, RoutedEventArgs e)
        {
            if (_dataContext == null || (sender is CheckBox && (sender as CheckBox).IsChecked.GetValueOrDefault()))
            {
                return;
            }

            // For an already empty box the handler is invoked directly, so the model is still set
            // to empty. A non-empty box is emptied instead, which leaves the model update to its
            // PasswordChanged handler.
            if (tbPassword.Password == string.Empty)
            {
                tbPassword_PasswordChanged(null, null);
            }
            else
            {
                tbPassword.Password = string.Empty;
            }

            if (tbPasswordConfirm.Password == string.Empty)
            {
                tbPassword_PasswordConfirmationChanged(null, null);
            }
            else
            {
                tbPasswordConfirm.Password = string.Empty;
            }
        }
    }
}
