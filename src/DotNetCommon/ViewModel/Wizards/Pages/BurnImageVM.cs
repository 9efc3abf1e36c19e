/*
 * Drives a wizard page that burns an existing image file to a physical disc. Setting ImagePath,
 * from the browse dialog or a binding, asks the engine for the image's size, which becomes
 * PlannedSpace in the inherited device logic, and for its RMPS flags. CanMoveToNextPage runs the
 * checks without dialogs, setting translated error text and a message icon.
 * MoveNextPageCommandExecute repeats them with message boxes, prompts for a password until the
 * image opens, warns about multisession images, records the chosen device and then hands over to
 * the base page. Saving to the profile stores only an empty BurnImagePreferences marker.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon.Enums;
using DotNetCommon.Utils;
using DotNetCommon.View.SecondaryWindows;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using EngineLib;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class BurnImageVM : DeviceInfo, IBrowseImageFileModel
    {
        /// <summary>
        /// Passed to every CheckImageFile call; cleared on reset and replaced by whatever the
        /// password dialog returns.
        /// </summary>
        public string Password;

        private RelayCommand _browse;

        public ICommand BrowseCommand
        {
            // Created on first access and cached, so bindings get the same command instance
            // afterwards.
            get { return _browse ?? (_browse = new RelayCommand(Browse, BrowseCanExecute)); }
        }

        private void Browse()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = EngineHelper.GetReadImageMask(ImagesType.AllImgEngineImages, null);
            dlg.CheckFileExists = true;
            // FileInfo throws for an empty or malformed ImagePath, as after a reset; the catch
            // simply lets the dialog open in its default folder.
            try
            {
                var fi = new FileInfo(ImagePath);
                if (fi.Directory != null && fi.Directory.Exists)
                {
                    dlg.InitialDirectory = fi.Directory.FullName;
                }
            }
            catch (Exception)
            {
            }
            if (dlg.ShowDialog() == true)
            {
                ImagePath = dlg.FileName;
            }
        }

        private bool BrowseCanExecute()
        {
            return true;
        }
        private string _imagePath;

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                if (_imagePath == value) return;
                _imagePath = value;
                // Size and RMPS flags are recalculated before the notifications below, so their
                // handlers already see the new values.
                RecalculateImageSize();
                RecalculateRMPS();
                OnPropertyChanged("ImagePath");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        private long _imageSyzeBytes;

        public long ImageSizeBytes
        {
            get { return _imageSyzeBytes; }
            set
            {
                // There is no equality check: every assignment, including 0 from a failed lookup,
                // is pushed into PlannedSpace and announced.
                _imageSyzeBytes = value;
                PlannedSpace = _imageSyzeBytes;
                OnPropertyChanged("ImageSizeBytes");
            }
        }


        private void RecalculateImageSize()
        {
            IImageInfo info;
            try
            {
                EngineHelper.DaemonEngine.GetImageInfo(ImagePath, out info);
                if (info != null && info.ImageValidation == ImageValidation.ivNetImage)
                {
                    info.RefreshValidation(1);
                }
                // Audio images are sized as sectors times 2048, e.g. 300,000 sectors give
                // 614,400,000 bytes; other images use their file size. A null info throws on this
                // line, and the catch turns that into 0.
                if (info.IsAudio)
                {
                    ImageSizeBytes = info.SectorsCount * 2048L;
                }
                else
                {
                    ImageSizeBytes = info.FileSize;
                }
            }
            catch (Exception)
            {
                ImageSizeBytes = 0;
            }
        }

        private bool _burnRMPSData;

        public bool BurnRMPSData
        {
            // Reads as false whenever the image lacks RMPS support, even if an earlier image left
            // the stored flag true.
            get { return BurnRMPSDataEnabled ? _burnRMPSData : false; }
            set
            {
                if (_burnRMPSData == value) return;
                _burnRMPSData = value;
                OnPropertyChanged("BurnRMPSData");
            }
        }

        private bool _burnRMPSDataEnabled;

        public bool BurnRMPSDataEnabled
        {
            get { return _burnRMPSDataEnabled; }
            set
            {
                if (_burnRMPSDataEnabled == value) return;
                _burnRMPSDataEnabled = value;
                OnPropertyChanged("BurnRMPSDataEnabled");
            }
        }

        #region Constructors

        public BurnImageVM(DTWizardBase wizard)
            : base(wizard, true)
        {
            
        }

        #endregion

        #region Overrides

        public override void SetInitialValues()
        {
            base.SetInitialValues();
            // The chained assignment first sets ImagePath to an empty string, which runs its size
            // and RMPS recalculation, then sets Password to the same empty string.
            Password = ImagePath = "";
            Finalize = true;
            SetNextButtonText();
        }

        protected override void LoadFieldStates()
        {
            base.LoadFieldStates();
            Password = ImagePath = "";
        }

        public override void LoadFromProfile(bool resetData)
        {
            var burnToDiscPrefs = Wizard.Preferences.GetPreferences(typeof(BurnImagePreferences)) as BurnImagePreferences;
            // Without a saved BurnImagePreferences entry, the page falls back to defaults and
            // skips the base profile load.
            if (burnToDiscPrefs == null)
            {
                SetInitialValues();
                return;
            }
            base.LoadFromProfile(resetData);
        }

        public override void SaveToProfile()
        {
            base.SaveToProfile();
            // The preferences object carries no values from this page; its presence is what
            // LoadFromProfile checks for.
            BurnImagePreferences prefs = new BurnImagePreferences();
            Wizard.Preferences.AddPreferences(prefs);
        }

        public override bool MovePrevPageCommandExecute()
        {
            return false;
        }

        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            // When the wizard is neither unlocked nor fully unlocked, every check below is skipped
            // and the page reports ready.
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked) return true;

            if (!WizardPageValidations.IsBurnToDiscValid(this)) return false;
            if (!WizardPageValidations.IsPathParamsForExistingImageValid(this)) return false;

            // A non-rewritable disc that already holds data blocks progress outright; the
            // rewritable case is handled further down.
            if (!EngineHelper.IsRWDisc(CurrentDiskType) && UsedSpace != 0)
            {
                ErrorText.TranslationId = 4369; //The disc is used.
                ErrorDescription.TranslationId = 8719; //If you continue, the image will not be burned.
                ErrorMessageImage = MessageBoxImage.Warning;
                return false;
            }
            OnPropertyChanged("FinalizeEnabled");

            long aSize = CurrentPhysicalDevice.Value.GetDeviceInfo(0).GetMediaInfo().GetSize();

            MountResult mntRes = MountResult.mrFailed;
            do
            {
                // Repeats the check with unchanged arguments until it reports success or an
                // invalid password. An invalid password is accepted here because
                // MoveNextPageCommandExecute prompts for it. Only mrFailed stops with an error.
                EngineHelper.DaemonEngine.GetMediaManager().CheckImageFile(ImagePath, Password, aSize, out mntRes);
                if (mntRes == MountResult.mrFailed)
                {
                    ErrorText.TranslationId = 8147;
                    return false;
                }
            } while (mntRes != MountResult.mrInvalidPassword && mntRes != MountResult.mrSuccess);

            // An audio image on media whose GetDiskIsCD result is not 1 is refused.
            if (CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null &&
                CurrentPhysicalDevice.Value.GetDeviceInfo(0).GetDiskIsCD() != 1 && EngineHelper.IsAudioImage(ImagePath))
            {
                ErrorText.TranslationId = 8257;
                return false;
            }
            if (EngineHelper.IsRWDisc(CurrentDiskType) && UsedSpace != 0)
            {
                // A used rewritable disc passes only when an erase is planned. The base check then
                // runs with resetErrorState false, so this informational notice is not cleared.
                if (NeedErase)
                {
                    ErrorText.TranslationId = 4369; //The disc is used.
                    ErrorDescription.TranslationId = 8712; //If you continue, the files on the disc will be erased.
                    ErrorMessageImage = MessageBoxImage.Information;
                    return base.CanMoveToNextPage(false);
                }
                ErrorText.TranslationId = 8723; //The disk is not empty.

                ErrorMessageImage = MessageBoxImage.Warning;
                return false;
            }

            // An invalid profile still defers to the base, but without resetting the error state.
            if (!WizardPageValidations.IsProfileValid(this, typeof(BurnImagePreferences))) return base.CanMoveToNextPage(false);
            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }

        public override bool MoveNextPageCommandExecute()
        {
            BaseApp.m_License.CheckLicense(TCheckType.Regular);
            if (!Wizard.CheckFeatureState()) return false;

            if (!EngineHelper.IsRWDisc(CurrentDiskType) && UsedSpace != 0)
            {
                DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(4369), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // Refuses to continue while the inherited info panel is in the ExceededSpaceShow
            // state.
            if (InfoPanelStatus == DiscInfoPanelStatus.ExceededSpaceShow)
            {
                DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(4438), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            long aSize = CurrentPhysicalDevice.Value.GetDeviceInfo(0).GetMediaInfo().GetSize();

            MountResult mntRes = MountResult.mrFailed;
            int PasswordAttempts = 0;
            do
            {
                EngineHelper.DaemonEngine.GetMediaManager().CheckImageFile(ImagePath, Password, aSize, out mntRes);
                if (mntRes == MountResult.mrFailed)
                {
                    DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(8147), MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                // The first invalid result opens the prompt with no error message, since that try
                // used the stored Password; from the second attempt on, message 1515 comes before
                // the prompt. Example: the stored empty password fails and the prompt opens; a
                // wrong entry fails, 1515 shows and the prompt opens again; a correct entry gives
                // mrSuccess. Closing the prompt without OK abandons the step. Any other result
                // reruns the check unchanged.
                if (mntRes == MountResult.mrInvalidPassword)
                {
                    //showing password invalid only after first attempt
                    if (PasswordAttempts != 0)
                        DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(1515), MessageBoxButton.OK, MessageBoxImage.Error);
                    var devicePWRequest = new TCDevicePasswordRequest {Owner = Application.Current.MainWindow};
                    devicePWRequest.ShowDialog();
                    if ((devicePWRequest != null) && (devicePWRequest.WindowResult != MessageBoxResult.OK))
                        return false;
                    Password = devicePWRequest.Password;
                    PasswordAttempts++;
                }
            } while (mntRes != MountResult.mrSuccess);

            if (CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null &&
                CurrentPhysicalDevice.Value.GetDeviceInfo(0).GetDiskIsCD() != 1 && EngineHelper.IsAudioImage(ImagePath))
            {
                DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(8257), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // Stores the position of the chosen drive in PhysicalDevices for the burn that
            // follows; IndexOf gives -1 if the selection is not in the list.
            BaseApp.CurrentDevice = PhysicalDevices.IndexOf(CurrentPhysicalDevice);

            // Warns before burning an image with multiple sessions.

            if (!EngineHelper.IsAudioImage(ImagePath) && EngineHelper.IsMultisessionImage(ImagePath))
            {
                // Any answer other than Yes cancels the step.
                if (DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(9309), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    ErrorMessageImage = MessageBoxImage.Information;
                    return false;
                }
            }

            return base.MoveNextPageCommandExecute();
        }
        public override Style NextButtonStyle
        {
            // TryFindResource returns null when ButtonOrange is missing, so the style is then null
            // rather than an exception.
            get { return Application.Current.TryFindResource("ButtonOrange") as Style; }
        }

        private void RecalculateRMPS()
        {
            int autoplay, securROM;
            EngineHelper.DaemonEngine.GetMediaManager().CheckImageForRMPS(ImagePath, out autoplay, out securROM);
            // Convert.ToBoolean maps any nonzero int to true. Both flags must be set: autoplay 1
            // with securROM 0 disables the option, and BurnRMPSData then reads false.
            bool aPlay = Convert.ToBoolean(autoplay);
            bool sROM = Convert.ToBoolean(securROM);
            BurnRMPSDataEnabled = aPlay & sROM;
            // Each new image resets the choice to burn RMPS data to whatever the image supports.
            BurnRMPSData = BurnRMPSDataEnabled;
        }

        public override void Refresh()
        {
            // Only reloads the device list; image size and RMPS flags are recalculated only when
            // ImagePath changes.
            RefreshDevices();
        }

        #endregion
    }
}
