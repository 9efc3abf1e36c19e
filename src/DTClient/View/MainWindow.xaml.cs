using System;
using System.Collections.Specialized;
using System.Windows;
using DotNetCommon;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DTClient.View
{
    /// <summary>
    /// The main window: the main menu starts the wizards and opens the licence page; the wizard
    /// panel and the licence page are shown by the templates of the current content.
    /// </summary>
    public partial class MainWindow : BaseMainWindow
    {
        /// <summary>
        /// Broadcast by the licence wizard pages after an activation or trial.
        /// </summary>
        private static readonly uint LicenseChangedMessage = BaseApp.RegisterWindowMessage("{0096367B-A96C-4803-91A0-733D59AB6220}");

        public MainWindow(BaseMainWindowVM dataContext) : base(dataContext)
        {
            InitializeComponent();
            CanRestoreWindow = true;
        }

        /// <summary>
        /// Rereads the licence and its features, so the wizards and the licence page follow a
        /// change made in the licence wizard.
        /// </summary>
        public override void UpdateLicense()
        {
            BaseApp.LicenseViewModel.RefreshLicenseInfo();
            BaseApp.LicenseViewModel.RefreshFeatures(true);
        }

        protected override IntPtr WndProcVirtual(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if ((uint)msg == LicenseChangedMessage)
                UpdateLicense();
            return IntPtr.Zero;
        }

        private DTWizardHostBase Host => BaseMainWindowVM.WizardHost;

        #region main menu
        private void CreateDataImage_Click(object sender, RoutedEventArgs e) => Host.CreateCreateImageWizard(new StringCollection());

        private void CreateAudioImage_Click(object sender, RoutedEventArgs e) => Host.CreateAudioImageWizard();

        private void EditImage_Click(object sender, RoutedEventArgs e) => RequestShowWizard(ProjectType.EditImage);

        private void CreateVHD_Click(object sender, RoutedEventArgs e) => Host.CreateVHDWizard();

        private void CreateRAMDisc_Click(object sender, RoutedEventArgs e) => Host.CreateRamWizard();

        private void CreateTrueCrypt_Click(object sender, RoutedEventArgs e) => Host.CreateTrueCryptWizard();

        private void CreateVeraCrypt_Click(object sender, RoutedEventArgs e) => Host.CreateVeraCryptWizard();

        private void ProtectUSB_Click(object sender, RoutedEventArgs e) => Host.CreateProtectUSBWizard();

        private void EraseDisc_Click(object sender, RoutedEventArgs e) => Host.CreateEraseDiskWizard();

        private void GrabDisc_Click(object sender, RoutedEventArgs e) => Host.CreateGrabDiskWizard("");

        private void GrabFormatUSB_Click(object sender, RoutedEventArgs e) => Host.CreateGrabOrFormatUSBWizard();

        private void BootableUSB_Click(object sender, RoutedEventArgs e) => Host.CreateBootableUSBWizard("");

        private void WritableROM_Click(object sender, RoutedEventArgs e) => Host.CreateWritableCDWizard();

        private void BurnImage_Click(object sender, RoutedEventArgs e) => Host.CreateBurnWizard("");

        private void BurnData_Click(object sender, RoutedEventArgs e) => Host.CreateBurnDataWizard();

        private void BurnAudio_Click(object sender, RoutedEventArgs e) => Host.CreateBurnAudioDiscWizard();

        private void ConvertImages_Click(object sender, RoutedEventArgs e) => Host.CreateConvertWizard(new StringCollection());

        private void License_Click(object sender, RoutedEventArgs e) => BaseMainWindowVM.CurrentContent = BaseApp.LicenseViewModel;

        private void Update_Click(object sender, RoutedEventArgs e) => BaseApp.m_License.ShowUpdateAvailable();
        #endregion

        /// <summary>
        /// Leaves the licence page for the wizard it was opened from, or for the main menu.
        /// </summary>
        private void LicenseCloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (Host.CurrentWizard != null)
                BaseMainWindowVM.ShowWizard();
            else
                BaseMainWindowVM.CurrentContent = null;
        }
    }
}
