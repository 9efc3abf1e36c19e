using System.ComponentModel;
using System.Globalization;
using System.Windows;
using JalraLia.NET.Common.Utils;

namespace JalraLia.NET.Common.DSBaseWindow
{
    /// <summary>
    /// A window that comes back where the user left it: its position, size and maximized state
    /// are saved when it closes, under the product key in a key named after the window type, and
    /// restored before it is first shown.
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

        private void RestorePosition()
        {
            string state = RegistryHelper.GetString(GetType().Name, StateValue, null);
            if (state == null)
                return;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = ReadDouble(LeftValue, Left);
            Top = ReadDouble(TopValue, Top);
            Width = ReadDouble(WidthValue, Width);
            Height = ReadDouble(HeightValue, Height);
            // A window closed minimized comes back in its normal state.
            if (state == WindowState.Maximized.ToString())
                WindowState = WindowState.Maximized;
        }

        private void SavePosition()
        {
            // The normal bounds are kept even when the window is maximized or minimized.
            Rect bounds = WindowState == WindowState.Normal ? new Rect(Left, Top, ActualWidth, ActualHeight) : RestoreBounds;
            if (bounds.IsEmpty)
                return;
            string ns = GetType().Name;
            RegistryHelper.SetString(ns, LeftValue, bounds.Left.ToString(CultureInfo.InvariantCulture));
            RegistryHelper.SetString(ns, TopValue, bounds.Top.ToString(CultureInfo.InvariantCulture));
            RegistryHelper.SetString(ns, WidthValue, bounds.Width.ToString(CultureInfo.InvariantCulture));
            RegistryHelper.SetString(ns, HeightValue, bounds.Height.ToString(CultureInfo.InvariantCulture));
            RegistryHelper.SetString(ns, StateValue, WindowState.ToString());
        }

        private double ReadDouble(string name, double defaultValue)
        {
            return double.TryParse(RegistryHelper.GetString(GetType().Name, name, null), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : defaultValue;
        }
    }
}
