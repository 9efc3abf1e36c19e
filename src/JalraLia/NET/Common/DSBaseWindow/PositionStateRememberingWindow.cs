using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using Microsoft.Win32;

namespace JalraLia.NET.Common.DSBaseWindow
{
    /// <summary>
    /// A window that comes back where the user left it: its position, size and maximized state
    /// are saved when it closes, under HKEY_CURRENT_USER\Software\&lt;program&gt;\&lt;window
    /// type&gt;, and restored before it is first shown.
    /// </summary>
    public class PositionStateRememberingWindow : Window
    {
        private const string LeftValue = "Left";
        private const string TopValue = "Top";
        private const string WidthValue = "Width";
        private const string HeightValue = "Height";
        private const string StateValue = "WindowState";

        public PositionStateRememberingWindow()
        {
            SourceInitialized += (sender, args) => RestorePosition();
        }

        /// <summary>
        /// True while this window owns an open dialog.
        /// </summary>
        protected bool IsAnyDialogOpened
        {
            get { return OwnedWindows.Count > 0; }
        }

        /// <summary>
        /// Saves only when no Closing handler has cancelled the close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
                SavePosition();
        }

        private string KeyPath
        {
            get { return @"Software\" + GetType().Assembly.GetName().Name + @"\" + GetType().Name; }
        }

        private void RestorePosition()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                if (key == null)
                    return;
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = ReadDouble(key, LeftValue, Left);
                Top = ReadDouble(key, TopValue, Top);
                Width = ReadDouble(key, WidthValue, Width);
                Height = ReadDouble(key, HeightValue, Height);
                // A window closed minimized comes back in its normal state.
                if (Enum.TryParse(key.GetValue(StateValue) as string, out WindowState state) && state == WindowState.Maximized)
                    WindowState = WindowState.Maximized;
            }
        }

        private void SavePosition()
        {
            // The normal bounds are kept even when the window is maximized or minimized.
            Rect bounds = WindowState == WindowState.Normal ? new Rect(Left, Top, ActualWidth, ActualHeight) : RestoreBounds;
            if (bounds.IsEmpty)
                return;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(LeftValue, bounds.Left.ToString(CultureInfo.InvariantCulture));
                key.SetValue(TopValue, bounds.Top.ToString(CultureInfo.InvariantCulture));
                key.SetValue(WidthValue, bounds.Width.ToString(CultureInfo.InvariantCulture));
                key.SetValue(HeightValue, bounds.Height.ToString(CultureInfo.InvariantCulture));
                key.SetValue(StateValue, WindowState.ToString());
            }
        }

        private static double ReadDouble(RegistryKey key, string name, double defaultValue)
        {
            return double.TryParse(key.GetValue(name) as string, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : defaultValue;
        }
    }
}
