/*
 * A modal license wizard window bound to a LicenseWizardVM, built from either a license check
 * result or an HTML offer. Each DoModal method first tells the view model what to show. It then
 * blocks in ShowDialog until the view model's OnClose event closes the window. Most of these
 * methods then read IsTerminate, which brings the network device service in line with the view
 * model's verdict.
 */
using System.Windows;
using JalraLia.NET.Common.View.SecondaryWindows.Base;
using DotNetCommon.App;
using ElriNex;
namespace DotNetCommon.License {
    public partial class LicenseWizard : BaseSecondaryWindow {
        private LicenseWizardVM _viewModel;
        public LicenseWizard(ref EngineLib.TCheckingResultInfo checkingResultInfo, Window owner) {
            Owner = owner;
            InitializeComponent();
            Title = "DAEMON Tools Lite";
            _viewModel = new LicenseWizardVM(ref checkingResultInfo);
            _viewModel.OnClose += Close;
            DataContext = _viewModel;
        }

        public LicenseWizard(ref EngineLib.THTMLOffer offer, Window owner) {
            Owner = owner;
            InitializeComponent();
            Title = "DAEMON Tools Lite";
            _viewModel = new LicenseWizardVM(ref offer);
            _viewModel.OnClose += Close;
            Loaded += (object o, RoutedEventArgs e) => {
            };
            DataContext = _viewModel;
        }

        /// <summary>
        /// Reading this property has side effects. On termination it stops the service for an
        /// illegal operation mode. Otherwise it restarts the service only if the license had
        /// stopped it.
        /// </summary>
        private bool IsTerminate {
            get {
                bool isTerminate = _viewModel.IsTerminate();
                if (isTerminate) {
                    BaseDSServiceApp.networkDeviceManager.Stop((int)EFTServiceStopReason.efrIllegalOperationMode);
                } else {
                    if (BaseDSServiceApp.networkDeviceManager.ServiceStatus == EFTServiceStatus.efsStoppedByLicense) {
                        BaseDSServiceApp.networkDeviceManager.Start((int)EFTServiceStartReason.efrUserAction);
                    }
                }
                return isTerminate;
            }
        }

        public bool DoModalUpdateAvailable() {
            _viewModel.ShowWizardPageAction(LicenseWizardActions.UpdateAvailable);
            ShowDialog();
            return IsTerminate;
        }

        /// <summary>
        /// If ProcessLicenseError returns false, no dialog appears, but OnClosed and the
        /// IsTerminate check still run.
        /// </summary>
        public bool DoModalLicenseError() {
            if (_viewModel.ProcessLicenseError())
                ShowDialog();

            _viewModel.OnClosed();
            return IsTerminate;
        }

        /// <summary>
        /// This returns true whatever happens and never reads IsTerminate, so the service is
        /// neither stopped nor restarted.
        /// </summary>
        public bool DoModalOfferOnly() {
            _viewModel.OfferOnly = true;
            ShowDialog();
            return true;
        }
        public bool DoModalWelcome() {
            _viewModel.ShowWelcomePage();
            ShowDialog();
            return IsTerminate;
        }


        public bool DoModalLicenseInfo() {
            _viewModel.ShowWizardPageAction(LicenseWizardActions.Info);
            ShowDialog();
            return IsTerminate;
        }
    }
}
