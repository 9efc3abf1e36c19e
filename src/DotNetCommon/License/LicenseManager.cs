using System;
using System.Threading.Tasks;
using System.Windows;
using DotNetCommon.Utils;
using EngineLib;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.License
{
    /// <summary>
    /// Runs the engine's licence check for the application. A result that is not clean opens the
    /// licence wizard, and when the licence still does not pass after it, the application stops.
    /// </summary>
    public class LicenseManager
    {
        /// <summary>
        /// The check at application start. Returns false when the application must not go on.
        /// </summary>
        public bool CheckOnStartup()
        {
            EngineHelper.DaemonEngine.CheckActivation(TCheckType.Regular, out TCheckingResultInfo resultInfo);
            return !ProcessCheckResult(ref resultInfo);
        }

        /// <summary>
        /// Checks the licence and shows the licence wizard when the result asks for it. When the
        /// licence does not pass after the wizard, the process ends here, so nothing the caller
        /// goes on to start runs.
        /// </summary>
        public TCheckingResultInfo CheckLicense(TCheckType checkType)
        {
            EngineHelper.DaemonEngine.CheckActivation(checkType, out TCheckingResultInfo resultInfo);
            if (ProcessCheckResult(ref resultInfo))
            {
                Environment.Exit(0);
            }
            return resultInfo;
        }

        /// <summary>
        /// The same check as CheckLicense(TCheckType.Regular), with the engine call off the UI
        /// thread; the result is handled on the main dispatcher.
        /// </summary>
        public void CheckLicenseAsync()
        {
            Task.Run(() =>
            {
                EngineHelper.DaemonEngine.CheckActivation(TCheckType.Regular, out TCheckingResultInfo resultInfo);
                ThreadHelper.ExecuteInMainDispatcher(() =>
                {
                    if (ProcessCheckResult(ref resultInfo))
                    {
                        Application.Current.Shutdown();
                    }
                }, false);
            });
        }

        /// <summary>
        /// Shows the update page of the licence wizard, for the update the stored licence state
        /// reports. When the licence does not pass after it, the process ends as in CheckLicense.
        /// </summary>
        public void ShowUpdateAvailable()
        {
            EngineHelper.DaemonEngine.CheckActivation(TCheckType.Offline, out TCheckingResultInfo resultInfo);
            var licenseWizard = new LicenseWizard(ref resultInfo, Application.Current.MainWindow);
            if (licenseWizard.DoModalUpdateAvailable())
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// A clean result with neither offer nor message needs nothing. Any other result goes to
        /// the licence wizard. Returns true when the application must stop.
        /// </summary>
        private static bool ProcessCheckResult(ref TCheckingResultInfo resultInfo)
        {
            var licenseInfo = new LicenseInfo();
            licenseInfo.GetLicenseInfo(resultInfo);
            if (licenseInfo.IsCheckActivationClean() && string.IsNullOrEmpty(licenseInfo.OfferHtml) &&
                string.IsNullOrEmpty(licenseInfo.Message))
            {
                return false;
            }

            var licenseWizard = new LicenseWizard(ref resultInfo, Application.Current.MainWindow);
            return licenseWizard.DoModalLicenseError();
        }
    }
}
