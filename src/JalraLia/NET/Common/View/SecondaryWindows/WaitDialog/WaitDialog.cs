using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace JalraLia.NET.Common.View.SecondaryWindows.WaitDialog
{
    /// <summary>
    /// A small "please wait" window with a running progress bar, shown while a long operation
    /// runs. It lives on a UI thread of its own, so it keeps drawing while the caller's thread is
    /// busy, and any thread may close it. Only one is shown at a time.
    /// </summary>
    public class WaitDialog : Window
    {
        private static readonly object _lock = new object();
        private readonly Action _cancelAction;
        private bool _closeAllowed;

        private WaitDialog(string text, string caption, Action cancelAction, bool canCancel, bool topmost)
        {
            _cancelAction = cancelAction;
            Title = caption ?? string.Empty;
            Topmost = topmost;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SizeToContent = SizeToContent.Height;
            Width = 320;

            var panel = new StackPanel { Margin = new Thickness(12) };
            if (!string.IsNullOrEmpty(text))
                panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) });
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 16 });
            if (canCancel)
            {
                var cancelButton = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
                cancelButton.Click += (sender, args) => Close();
                panel.Children.Add(cancelButton);
            }
            Content = panel;
            _closeAllowed = canCancel;
        }

        /// <summary>
        /// The dialog now shown, or null when none is.
        /// </summary>
        public static WaitDialog LastWaitDialog { get; private set; }

        /// <summary>
        /// Set when the user has cancelled the shown dialog; workers poll it to stop early. It is
        /// cleared when the next dialog is shown.
        /// </summary>
        public static bool CancelationPending { get; set; }

        /// <summary>
        /// Shows the dialog and returns at once, closing one still shown. With canCancel it gets
        /// a Cancel button (closing it does the same): cancelling sets CancelationPending and
        /// runs cancelAction on the application's UI thread. With topmost it stays above other
        /// windows.
        /// </summary>
        public static void ShowDialogStatic(string text = null, string caption = null, Action cancelAction = null,
                                            bool canCancel = false, bool topmost = false)
        {
            TryCloseWaitDialog();
            CancelationPending = false;

            WaitDialog dialog = null;
            using (var created = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    dialog = new WaitDialog(text, caption, cancelAction, canCancel, topmost);
                    dialog.Closed += (sender, args) => dialog.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                    dialog.Show();
                    created.Set();
                    Dispatcher.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                created.Wait();
            }

            lock (_lock)
            {
                LastWaitDialog = dialog;
            }
        }

        /// <summary>
        /// Closes the shown dialog, if there is one; callable from any thread.
        /// </summary>
        public static void TryCloseWaitDialog()
        {
            WaitDialog dialog;
            lock (_lock)
            {
                dialog = LastWaitDialog;
                LastWaitDialog = null;
            }
            if (dialog == null)
                return;
            dialog.Dispatcher.BeginInvoke(new Action(() =>
            {
                dialog._closeAllowed = true;
                dialog.Close();
            }));
        }

        /// <summary>
        /// Closing by the user counts as a cancel and is refused when the dialog cannot be
        /// cancelled.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!_closeAllowed)
            {
                e.Cancel = true;
                return;
            }

            bool closedByUser;
            lock (_lock)
            {
                closedByUser = LastWaitDialog == this;
                if (closedByUser)
                    LastWaitDialog = null;
            }
            if (closedByUser)
            {
                CancelationPending = true;
                if (_cancelAction != null)
                    Application.Current.Dispatcher.BeginInvoke(_cancelAction);
            }
        }
    }
}
