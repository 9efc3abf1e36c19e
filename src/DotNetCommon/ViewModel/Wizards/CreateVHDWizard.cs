/*
 * Creates a virtual hard disk image, following the same sequence as the encrypted-image wizard: a
 * settings page, then a progress page. When the user presses Next onto the progress page,
 * OnShowPage asks before overwriting an existing file and builds a TCreateHDDImage from the VHD
 * page. It then starts creation through BaseDSServiceApp.dsBusService. If the user declines or the
 * call throws a COMException, the wizard returns to the settings page; otherwise it fills the
 * progress summary. Instead of encryption fields, the parameters carry the boot-record choice,
 * whether to mount as a fixed drive, and dynamic sizing.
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
using DotNetCommon.Enums;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;

using DotNetCommon.ViewModel.Wizards.Pages;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DotNetCommon.ViewModel.Wizards
{
    /// <summary>
    /// The wizard runs with project type CreateVHD. The settings page is held in VHDPage and the
    /// progress page in _progressPageVM.
    /// </summary>
    public class CreateVHDWizard : DTWizardBase
    {
        #region Public Fields

        public CreateVHDVM VHDPage;

        #endregion Public Fields

        #region Private Fields

        private ProgressPageVM _progressPageVM = null;

        #endregion Private Fields

        public CreateVHDWizard(DTWizardHostBase wizardModel) : base(wizardModel, ProjectType.CreateVHD)
        {
            
        }

        protected override void CreatePages()
        {
            base.CreatePages();
            VHDPage = new CreateVHDVM(this);

            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateVHDPage(), VHDPage));
            _progressPageVM = new ProgressPageVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateProgressPage(), _progressPageVM));
        }

        public override void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
        {
            // Only arriving on the progress page through Next triggers creation; other transitions
            // pass straight to the base class.
            if (_progressPageVM == newPageViewAndModelPair.Model && BaseApp.NextPressed)
            {
                SaveFieldStates();

                if (File.Exists(VHDPage.ImagePath))
                {
                    string message = DTLocalization.GetString(4389);
                    // The prompt shows only the text after the last backslash of the image path.
                    message = message.Replace("{0}", VHDPage.ImagePath.Split('\\').LastOrDefault());
                    // Declining leaves the settings page current and skips base.OnShowPage, so no
                    // creation starts.
                    if (DTMessageBox.Show(DTLocalization.GetString(5299), message, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        CurrentPage = pages.FindFirstByModel(VHDPage);
                        return;
                    }
                }

                // False means the service threw a COMException; the summary is built only after a
                // successful start.
                if (!StartVHDCreation(_progressPageVM, VHDPage))
                {
                    CurrentPage = pages.FindFirstByModel(VHDPage);
                    return;
                }

                SetProgressDetailsDictionary();
            }

            base.OnShowPage(newPageViewAndModelPair);
        }

        public static TCreateHDDImage GetVHDImageParams(CreateVHDVM vhdPage)
        {
            var vhdParams = new TCreateHDDImage();
            vhdParams.bsFileName = vhdPage.ImagePath;
            // The size is scaled by 1024 raised to the unit enum's integer value, so Size 10 with
            // unit value 2 gives 10 * 1048576 = 10485760.
            vhdParams.nImageSize = vhdPage.Size * (long)Math.Pow(1024, (int)vhdPage.SizeMeasurement);
            vhdParams.formatFS = (EHDDFSType)vhdPage.FileSystem;

            // MBR maps to 0 and None maps to 1. Any other HDDTD value leaves DriveBootRecord at
            // the struct's default.
            switch (vhdPage.VHD_MBR)
            {
                case HDDTD.MBR: vhdParams.DriveBootRecord = 0; break;
                case HDDTD.None: vhdParams.DriveBootRecord = 1; break;
                default: break;
            }

            vhdParams.bsLabel = vhdPage.DriveLabel;
            // The boolean choices are turned into 1 or 0 flags for the service call.
            vhdParams.bIsFixed = vhdPage.MountAsFixedHDD == true ? 1 : 0;
            vhdParams.bsSID = WindowsIdentity.GetCurrent().User.ToString();
            vhdParams.bDynamicSizeImage = vhdPage.DynamicIsChecked == true ? 1 : 0;

            return vhdParams;
        }

        public static bool StartVHDCreation(ProgressPageVM progressPageVM, CreateVHDVM vhdPage)
        {
            progressPageVM.SetMaxStages(1);
            progressPageVM.SetCurrentStage(1);
            
            bool result = true;
            try
            {
                // The second argument is always 0, and progress is reported to progressPageVM.
                BaseDSServiceApp.dsBusService.CreateHDDImage(GetVHDImageParams(vhdPage), 0, progressPageVM);
            }
            catch (COMException)
            {
                // Any COM error is treated as the service having stopped.
                BaseDSServiceApp.OnServiceStopped();
                result = false;
            }
            return result;
        }

        private void SetProgressDetailsDictionary()
        {
            SetProgressDetailsDictionary(_progressPageVM, VHDPage);
        }

        public static void SetProgressDetailsDictionary(ProgressPageVM progressPageVM, CreateVHDVM vhdPage)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // Localized text for dynamic versus fixed-size sizing, chosen by DynamicIsChecked.
            string dynamicText = DTLocalization.GetString(vhdPage.DynamicIsChecked ? 8449 : 8451);
            dictionary.Add(DTLocalization.GetString(5353), vhdPage.Size.ToString() + " " + vhdPage.SizeMeasurement.ToString());
            dictionary.Add(DTLocalization.GetString(5095), dynamicText);
            dictionary.Add(DTLocalization.GetString(4404), vhdPage.FileSystem.ToString());
            dictionary.Add(DTLocalization.GetString(4259), vhdPage.DriveLabel);
            // Dictionary.Add throws if two localized keys resolve to the same text.
            dictionary.Add(DTLocalization.GetString(8454), vhdPage.ImagePath);
            progressPageVM.OperationDescriptionDictionary = dictionary;
        }

        public override string FeatureGUID { get { return "virtual-hdd"; } }
    }
}
