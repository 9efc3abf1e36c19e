using System;
using System.Windows;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.Base;

namespace DotNetCommon.View.SecondaryWindows
{
    /// <summary>
    /// Proxy settings for the connection to the licence server, offered when that server cannot
    /// be reached. The values are kept under Settings.NAMESPACE_CONNECTION, where the next check
    /// reads them.
    /// </summary>
    public partial class ConnectionSettingsDialog : BaseSecondaryWindow
    {
        public ConnectionSettingsDialog()
        {
            InitializeComponent();
            Title = DTLocalization.GetString(4328);

            ProxyUseCheckBox.IsChecked = RegistryHelper.GetBool(Settings.NAMESPACE_CONNECTION, Settings.CONFIG_PROXY_USE, false);
            ProxyHostTextBox.Text = RegistryHelper.GetString(Settings.NAMESPACE_CONNECTION, Settings.CONFIG_PROXY_HOST, "", false);
            ProxyPortTextBox.Text = Convert.ToString(RegistryHelper.GetValue(Settings.NAMESPACE_CONNECTION, Settings.CONFIG_PROXY_PORT, ""));
        }

        /// <summary>
        /// Saves the settings and closes. A port that is not a number is not saved, so the stored
        /// port stays as it was.
        /// </summary>
        protected override void OkButton_Click(object sender, RoutedEventArgs e)
        {
            RegistryHelper.SetValue(Settings.NAMESPACE_CONNECTION, Settings.CONFIG_PROXY_USE, ProxyUseCheckBox.IsChecked == true);
            RegistryHelper.SetString(Settings.NAMESPACE_CONNECTION, Settings.CONFIG_PROXY_HOST, ProxyHostTextBox.Text.Trim());
            if (int.TryParse(ProxyPortTextBox.Text.Trim(), out int port))
            {
                RegistryHelper.SetValue(Settings.NAMESPACE_CONNECTION, Settings.CONFIG_PROXY_PORT, port);
            }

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
