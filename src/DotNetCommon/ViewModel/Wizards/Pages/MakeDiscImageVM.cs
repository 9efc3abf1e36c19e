/*
 * Drives the wizard page that turns a physical disc into an image file, building on the
 * advanced-parameters base view model. When the disc type changes, it adjusts the list of image
 * formats, adding a fourth APE entry only for audio CDs, and rebuilds ImagePath from the media
 * label. CanMoveToNextPage runs validations that set error text on the page.
 * MoveNextPageCommandExecute shows message boxes, may change the image type, creates the target
 * file and then defers to the base. UsedSpace and MaxSpace feed both the checks and the localized
 * space string, which is re-announced on language changes.
 */
using System;
using System.Linq;
using System.Windows;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards.Base;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class MakeDiscImageVM : MakeDiscImageAdvancedParamsVM
    {
        /// <summary>
        /// Backing field that is false by default, so the constructor's assignment of true gets
        /// past the setter's equality guard and runs SetNextButtonText during construction.
        /// </summary>
        private bool _advancedOptionsEnabled;

        public MakeDiscImageVM(DTWizardBase wizard) : base(wizard)
        {
            PageName.TranslationId = 8207;
            PageName.IsUpperCase = true;
            AdvancedOptionsEnabled = true;
            // The space string is rebuilt from the current language on each read, so a language
            // switch only needs a change notification to refresh bound text.
            TranslationManager.Instance.LanguageChanged += (object sender, EventArgs args) =>
            {
                OnPropertyChanged("DT10YouAreUsingSpaceStr");
            };
        }
        #region Overrides of DTWizardPageBase

        /// <summary>
        /// Check if VM's state allows to move to next page.
        /// This function must be implemented by derived objects.
        /// </summary>
        /// <param name="resetErrorState">Reset error message if validaions are passed</param>
        /// <param name="notifyLinkedModel">TRUE: Notify Linked Model object to do data transformatons.</param>
        /// <returns>Returns TRUE if object allows to move to next page</returns>
        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            // When neither unlock flag is set, every check below is skipped and the page reports
            // that it can move on; the validations only apply to an unlocked wizard.
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
            {
                return true;
            }

            if (!WizardPageValidations.IsSourceDiscValid(this))
            {
                return false;
            }

            // An empty selection of zero bytes sets the error text, description and icon directly
            // instead of going through a validation helper, and stops before the path and
            // free-space checks.
            if (UsedSpace == 0)
            {
                ErrorText.TranslationId = 8308;
                ErrorDescription.TranslationId = 8720;
                ErrorMessageImage = MessageBoxImage.Exclamation;
                return false;
            }

            if (!WizardPageValidations.IsPathParamsValid(this))
            {
                return false;
            }

            // This runs after the path check, so the free-space test only ever receives a path
            // that already passed IsPathParamsValid.
            if (!WizardPageValidations.IsFileSaveAlowedSpaceValidation(this, UsedSpace))
            {
                return false;
            }

            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }

        /// <summary>
        /// Raises apropriate property changed events on current view model when user moves to that page
        /// </summary>
        public override void OnShowPage()
        {
            // The notification is raised before the base call and before Refresh, which reloads
            // the device list.
            OnPropertyChanged("NextIsEnabled");
            base.OnShowPage();
            Refresh();
        }

        public override void OnCurrentDiscTypeChanged()
        {
            // With no device selected, the image type list and the path stay as they are, and only
            // NextIsEnabled is re-announced.
            if (CurrentPhysicalDevice.Value != null)
            {
                if (EngineHelper.IsAudioCD(CurrentPhysicalDevice.Value.GetDeviceInfo(0)))
                {
                    // The list normally holds three entries. APE is appended as the fourth only
                    // for audio CDs, and the count check keeps repeated calls from adding it
                    // twice.
                    if (AvailableImageTypes.Count == 3)
                    {
                        AvailableImageTypes.Add(new ViewModelItem<ImageType>(8362, ImageType.APE));
                    }
                }
                else
                {
                    if (AvailableImageTypes.Count == 4)
                    {
                        // If APE was selected, selection falls back to the first entry before APE
                        // is removed, so CurrentImageType never points at an item that is no
                        // longer in the list.
                        if (CurrentImageType == AvailableImageTypes.ElementAt(3))
                        {
                            CurrentImageType = AvailableImageTypes.ElementAt(0);
                        }

                        AvailableImageTypes.RemoveAt(3);
                    }
                }
                var mediaLabel = CurrentPhysicalDevice.Value.GetMediaLabel();
                if (mediaLabel != "")
                {
                    // Slashes become dots first, and the loop then drops the remaining reserved
                    // file-name characters. Example: "A/B:C" becomes "A.B:C" and then "A.BC".
                    mediaLabel = mediaLabel.Replace("\\", ".");
                    mediaLabel = mediaLabel.Replace("/", ".");
                    var charsToRemove = "/\\:*?\"<>|";
                    for (var i = 0; i < charsToRemove.Length; i++)
                    {
                        mediaLabel = mediaLabel.Replace(charsToRemove.ElementAt(i).ToString(), "");
                    }
                    // Stripping can leave an empty label, in which case ImagePath is kept. The
                    // path is only rebuilt when one is already set, reusing its folder with the
                    // label and the current extension.
                    if (mediaLabel != "" && !string.IsNullOrEmpty(ImagePath))
                    {
                        var dir = System.IO.Path.GetDirectoryName(ImagePath);
                        ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(dir + "\\" + mediaLabel + "." + CurrentImageTypeStr, false);
                    }
                }
                else
                {
                    // A media label that is empty from the start gives the file name "NewImage"
                    // with the current extension.
                    if (!string.IsNullOrEmpty(ImagePath))
                    {
                        var dir = System.IO.Path.GetDirectoryName(ImagePath);
                        ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(dir + "\\" + "NewImage" + "." + CurrentImageTypeStr, false);
                    }
                }
            }
            OnPropertyChanged("NextIsEnabled");
        }

        public override bool MoveNextPageCommandExecute()
        {
            var engineChck = BaseApp.m_License.CheckLicense(EngineLib.TCheckType.Regular);

            if (!Wizard.CheckFeatureState()) return false;

            // A multi-track disc set to ISO needs confirmation. On Yes, the type switches to the
            // fourth entry for audio CDs or to the first entry otherwise, and the method returns
            // true without running the remaining checks or the base command.
            if (CurrentImageType.Value == ImageType.ISO && IsMultiSession())
            {
                var caption = DTLocalization.GetString(4489);
                var text = DTLocalization.GetString(EngineHelper.IsAudioCD(CurrentPhysicalDevice.Value.GetDeviceInfo(0)) ? 4762 : 4761);
                if(DTMessageBox.Show(Wizard.WizardWindow, caption + text, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return false;
                }

                CurrentImageType = EngineHelper.IsAudioCD(CurrentPhysicalDevice.Value.GetDeviceInfo(0)) ? AvailableImageTypes.ElementAt(3) : AvailableImageTypes.ElementAt(0);
                return true;
            }

            // Multi-track media whose disc type string contains "BD-" but not "RE" is refused with
            // a message.
            if (CurrentDiscType.Contains("BD-")
                && !CurrentDiscType.Contains("RE")
                && IsMultiSession())
            {
                DTMessageBox.Show(
                    Wizard.WizardWindow,
                    DTLocalization.GetString(6655),
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return false;
            }

            if (UsedSpace == 0)
            {
                DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(8308), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // RefreshExtension runs before the folder and file are created from ImagePath; if
            // creation fails, the wizard stays on this page.
            RefreshExtension();
            if (!DSUtils.TryCreateFolderAndFile(ImagePath, true))
            {
                return false;
            }

            return base.MoveNextPageCommandExecute();
        }

        private bool IsMultiSession()
        {
            // Counts the tracks on the media of device index 0; more than one track is treated as
            // multi-session.
            if (CurrentPhysicalDevice.Value.GetDeviceInfo(0).GetMediaInfo().GetTracksNum() > 1)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Properties

        public bool AdvancedOptionsEnabled
        {
            get => _advancedOptionsEnabled;
            set
            {
                if (_advancedOptionsEnabled == value)
                {
                    return;
                }

                _advancedOptionsEnabled = value;
                OnPropertyChanged("AdvancedOptionsEnabled");
                SetNextButtonText();
            }
        }

        /// <summary>
        /// Set button name to advance or to buy 
        /// </summary>
        public override void SetNextButtonText()
        {
            // Only IsWizardUnlocked is consulted here, unlike CanMoveToNextPage, which also
            // accepts FullyUnlocked.
            if (Wizard.IsWizardUnlocked == false)
            {
                _nextButtonText.TranslationId = 9120;
            }
            else
            {
                _nextButtonText.TranslationId = 8479;
            }

        }

        /// <summary>
        /// Refresh available devices
        /// </summary>
        public override void Refresh()
        {
            RefreshDevices();
        }

        public override string DT10YouAreUsingSpaceStr
        {
            get
            {
                // If GetString throws, this placeholder is returned; if only string.Format throws,
                // the unformatted localized text is returned. The template receives used space as
                // argument 0 and maximum space as argument 1, both as size strings.
                var format = "LOCALIZATION ERROR STRING BAD FORMAT";
                try
                {
                    format = DTLocalization.GetString(8979);
                    format = string.Format(format, EngineHelper.GetFileSizeString(UsedSpace), EngineHelper.GetFileSizeString(MaxSpace));
                }
                catch (Exception) { }
                return format;
            }
        }
        #endregion
    }
}
