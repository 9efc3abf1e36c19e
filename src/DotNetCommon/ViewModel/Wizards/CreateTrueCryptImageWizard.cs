/*
 * Adds a settings page and a progress page to the wizard, then creates an encrypted disk image
 * through BaseDSServiceApp.dsBusService. When the user presses Next onto the progress page,
 * OnShowPage saves field state and asks before overwriting an existing file. It then turns the
 * settings page's values into a TCreateHDDImage and starts the creation. If the user declines the
 * overwrite or the service call fails, the wizard goes back to the settings page and skips the
 * base page change. After a successful start it fills the progress page's summary. The helpers are
 * static and take the page models as arguments, so they can be called without a wizard instance.
 */
using System.Collections.Generic;
using System.Linq;

using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;

using ElriNex;
using DotNetCommon.App;

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;

using DotNetCommon.ViewModel.Wizards.Pages;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DotNetCommon.ViewModel.Wizards
{
    /// <summary>
    /// Wizard for an encrypted container image. The crypt format picks the project type: TrueCrypt
    /// runs as CreateTrueCryptImage, VeraCrypt as CreateVeraCryptImage.
    /// </summary>
    public class CreateTrueCryptImageWizard : DTWizardBase
    {
        #region Public Fields

        /// <summary>
        /// Settings page model. It is assigned in CreatePages, so it stays null until the pages
        /// exist.
        /// </summary>
        public CreateTrueCryptVM TrueCryptPage;

        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// OnShowPage compares the incoming page's model to this reference by identity to detect
        /// the move onto the progress page.
        /// </summary>
        private ProgressPageVM _progressPageVM = null;
        private readonly ECryptFormat _cryptFormat;

        #endregion Private Fields

        public CreateTrueCryptImageWizard(DTWizardHostBase wizardModel, ECryptFormat cryptFormat)
            : base(wizardModel, cryptFormat == ECryptFormat.ecfTrueCrypt ? ProjectType.CreateTrueCryptImage : ProjectType.CreateVeraCryptImage)
        {
            _cryptFormat = cryptFormat;
        }

        protected override void CreatePages()
        {
            base.CreatePages();
            TrueCryptPage = new CreateTrueCryptVM(this, _cryptFormat);

            // The settings page is added after whatever base.CreatePages adds and before the
            // progress page, so Next leads from settings to progress.
            pages.Add(CreateTrueCryptViewModelPair = new WizardPageViewAndModel(WizardViewFactory.CreateTCPage(), TrueCryptPage));

            _progressPageVM = new ProgressPageVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateProgressPage(), _progressPageVM));
            // Key-file entry is switched on only after the page model has been built and
            // registered.
            TrueCryptPage.KeyFilesSupports = true;
        }

        WizardPageViewAndModel CreateTrueCryptViewModelPair;

        public override void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
        {
            // Creation runs only when the progress page is reached through Next; any other
            // transition goes straight to base.OnShowPage.
            if (_progressPageVM == newPageViewAndModelPair.Model && BaseApp.NextPressed)
            {
                SaveFieldStates();

                if (File.Exists(TrueCryptPage.ImagePath))
                {
                    string message = DTLocalization.GetString(4389);
                    // Only the text after the last backslash goes into the prompt: "C:\img\a.tc"
                    // becomes "a.tc", while a path with no backslash is used whole.
                    message = message.Replace("{0}", TrueCryptPage.ImagePath.Split('\\').LastOrDefault());
                    // Any answer other than Yes cancels: the settings page becomes current and the
                    // method returns before base.OnShowPage.
                    if (DTMessageBox.Show(DTLocalization.GetString(5299), message, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        CurrentPage = pages.FindFirstByModel(TrueCryptPage);
                        return;
                    }
                }

                // A false result means the service call threw a COMException; the user is returned
                // to settings and no summary is built.
                if (!StartTCCreation(_progressPageVM, TrueCryptPage, _cryptFormat))
                {
                    CurrentPage = pages.FindFirstByModel(TrueCryptPage);
                    return;
                }

                SetProgressDetailsDictionary();
            }

            base.OnShowPage(newPageViewAndModelPair);
        }

        public static TCreateHDDImage GetTCImageParams(CreateTrueCryptVM trueCryptPage, ECryptFormat cryptFormat)
        {
            var tcParams = new TCreateHDDImage();
            tcParams.bsFileName = trueCryptPage.ImagePath;
            // The unit enum's integer value is used as a power of 1024, and Math.Pow is cast to
            // long before multiplying: Size 2 with a unit value of 3 gives 2 * 1073741824 =
            // 2147483648.
            tcParams.nImageSize = trueCryptPage.Size * (long)Math.Pow(1024, (int)trueCryptPage.SizeMeasurement);
            tcParams.formatFS = (EHDDFSType)trueCryptPage.FileSystem;
            tcParams.bsLabel = trueCryptPage.DriveLabel;
            tcParams.bIsFixed = 0;
            // These flags are fixed for this wizard: the image is always encrypted, never marked
            // fixed, never quick-formatted, with DriveBootRecord set to 1.
            tcParams.bCrypted = 1;
            tcParams.nCryptAlgId = trueCryptPage.CryptAlgorithm.Value;
            tcParams.nHashAlgId = trueCryptPage.HashAlgorithm.Value;
            tcParams.bsPassword = trueCryptPage.Password;
            tcParams.bQuickFormat = 0;
            tcParams.DriveBootRecord = 1;
            tcParams.CryptFormat = cryptFormat;
            // The image is tagged with the current Windows user's SID string.
            tcParams.bsSID = WindowsIdentity.GetCurrent().User.ToString();

            // Each key-file path is followed by a semicolon, so ["a", "b"] gives "a;b;" and an
            // empty collection gives "".
            string keyfiles = "";
            foreach (string keyPath in trueCryptPage.KeyFilesItemsCollection)
            {
                keyfiles = keyfiles + keyPath;
                keyfiles = keyfiles + ";";
            }

            tcParams.bsKeyfiles = keyfiles;

            return tcParams;
        }

        public static bool StartTCCreation(ProgressPageVM progressPageVM, CreateTrueCryptVM trueCryptPage, ECryptFormat cryptFormat)
        {
            // Creation is reported as a single stage.
            progressPageVM.SetMaxStages(1);
            progressPageVM.SetCurrentStage(1);
            
            bool result = true;
            try
            {
                // Only a COMException is caught here; any other exception reaches the caller.
                BaseDSServiceApp.dsBusService.CreateHDDImage(GetTCImageParams(trueCryptPage, cryptFormat), 0, progressPageVM);
            }
            catch (COMException)
            {
                // A COM failure is handled as the service having stopped, and the caller gets
                // false.
                BaseDSServiceApp.OnServiceStopped();
                result = false;
            }
            return result;
        }

        private void SetProgressDetailsDictionary()
        {
            SetProgressDetailsDictionary(_progressPageVM, TrueCryptPage);
        }

        public static void SetProgressDetailsDictionary(ProgressPageVM progressPageVM, CreateTrueCryptVM trueCryptPage)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // The keys are localized labels, and Dictionary.Add throws if two of them resolve to
            // the same text. The size is shown as the number followed by the unit enum's name.
            dictionary.Add(DTLocalization.GetString(5353), trueCryptPage.Size.ToString() + " " + trueCryptPage.SizeMeasurement.ToString());
            dictionary.Add(DTLocalization.GetString(4404), trueCryptPage.FileSystem.ToString());
            dictionary.Add(DTLocalization.GetString(4259), trueCryptPage.DriveLabel);
            dictionary.Add(DTLocalization.GetString(4635), trueCryptPage.ImagePath);
            progressPageVM.OperationDescriptionDictionary = dictionary;
        }

        /// <summary>
        /// Both image wizards share this feature identifier.
        /// </summary>
        public override string FeatureGUID { get { return "virtual-hdd"; } }
    }
}
