using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DotNetCommon.View.Controls
{
    /// <summary>
    /// A password box whose Password is a dependency property, so it can be set, read and bound.
    /// The typed text and Password are kept equal in both directions.
    /// </summary>
    public class PasswordControl : UserControl
    {
        /// <summary>
        /// Binds two-way by default; null is taken as the empty password.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(PasswordControl),
                                        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordPropertyChanged, (d, value) => value ?? string.Empty));

        /// <summary>
        /// Raised after Password has changed, whether it was typed or set.
        /// </summary>
        public static readonly RoutedEvent PasswordChangedEvent =
            EventManager.RegisterRoutedEvent("PasswordChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PasswordControl));

        private readonly PasswordBox _passwordBox = new PasswordBox();

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public event RoutedEventHandler PasswordChanged
        {
            add { AddHandler(PasswordChangedEvent, value); }
            remove { RemoveHandler(PasswordChangedEvent, value); }
        }

        public PasswordControl()
        {
            Content = _passwordBox;
            // Focus() on the control lands in the box; the control itself is no tab stop, so
            // Shift+Tab out of the box is not sent back into it.
            Focusable = true;
            IsTabStop = false;
            _passwordBox.PasswordChanged += (sender, args) =>
            {
                if (Password != _passwordBox.Password)
                {
                    Password = _passwordBox.Password;
                }
            };
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
            {
                _passwordBox.Focus();
            }
        }

        private static void OnPasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (PasswordControl)d;
            var password = (string)e.NewValue;
            // A set from code or a binding goes into the box; a change typed in the box is already
            // there.
            if (control._passwordBox.Password != password)
            {
                control._passwordBox.Password = password;
            }
            control.RaiseEvent(new RoutedEventArgs(PasswordChangedEvent, control));
        }
    }
}
