/*
 * View model for a wizard page where the user either grabs a USB device into an .img file or
 * formats the device. SetInitialValues seeds the image path from the folder settings.
 * SaveFieldStates copies the choices into static fields shared by every instance, and
 * LoadFieldStates restores them later, building a fresh unique file name in the saved directory.
 * Changes to IsGrab, IsFormat, ImagePath and DriveLabel re-notify NextIsEnabled. CanMoveToNextPage
 * validates the choice, and MoveNextPageCommandExecute checks the license and feature state and
 * tries to create the image file before handing off to the base class.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Microsoft.Win32;
using DotNetCommon.Enums;
using DotNetCommon.Utils;
using JalraLia.NET.Common.AdminRightsFeatures;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class GrabFormatUSBVM : USBDeviceBaseVM, IBrowseImageFileModel
    {
        /// <summary>
        /// Starts as an empty string so the ordinal comparison in DriveLabel has a value to compare
        /// against.
        /// </summary>
        private string _driveLabel = "";

        #region VM Properties

        private bool _isGrab;
        public bool IsGrab
        {
            get { return _isGrab; }
            set
            {
                // NextIsEnabled is re-notified only when SetProperty reports a change.
                if (SetProperty(ref _isGrab, value))
                {
                    OnPropertyChanged("NextIsEnabled");
                }
            }
        }

        private bool _isFormat;
        public bool IsFormat
        {
            get { return _isFormat; }
            set
            {
                if (SetProperty(ref _isFormat, value))
                {
                    OnPropertyChanged("NextIsEnabled");
                }
            }
        }

        private string _imagePath;
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                OnPropertyChanged();
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public string DriveLabel
        {
            get { return _driveLabel; }
            set
            {
                // Setting the same text again raises no notification.
                if (string.Equals(_driveLabel, value, StringComparison.Ordinal))
                {
                    return;
                }

                _driveLabel = value;
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public override bool NextButtonUacRequired { get; } = true;
        #endregion

        #region Constructors

        public GrabFormatUSBVM(DTWizardBase wizard) : base(wizard)
        {
        }

        #endregion
        #region Methods

        /// <summary>
        /// The base defaults must be set before this method picks the path, grab mode and first
        /// available file system.
        /// </summary>
        public override void SetInitialValues()
        {
            base.SetInitialValues();
            // Writes the backing field without notification, because the ImagePath setter below
            // raises it. The default label is concatenated with no separator, so the folder value
            // must end with one. For example, folder "C:\Images\" becomes "C:\Images\NewImage.img"
            // before it is made unique.
            _imagePath = Settings.IsCustomFoldersChecked ? Settings.ImagesCustomFolder : Settings.DefaultImagesFolder;

            ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(_imagePath + ImageDefaultLabel + ".img", false);
            IsGrab = true;
            FileSystem = FSAvailable[0];
        }

        protected override void LoadFieldStates()
        {
            base.LoadFieldStates();
            IsGrab = saved_IsGrab;
            // Derived from the same saved flag, so grab and format always come back mutually
            // exclusive.
            IsFormat = !saved_IsGrab;
            FileSystem = saved_FileSystem;
            // Any failure while rebuilding the path, such as nothing saved yet or an invalid path,
            // is swallowed and ImagePath keeps its current value.
            try
            {
                // The backslash is appended because the concatenation on the next line adds no
                // separator.
                var directoryString = Path.GetDirectoryName(saved_ImagePath) + "\\";
                ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(directoryString + ImageDefaultLabel + ".img", false);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public override void SaveFieldStates()
        {
            base.SaveFieldStates();
            saved_IsGrab = IsGrab;
            saved_FileSystem = FileSystem;
            saved_ImagePath = ImagePath;
        }

        public override bool MoveNextPageCommandExecute()
        {
            BaseApp.m_License.CheckLicense(EngineLib.TCheckType.Regular);

            // The license check runs first, and a failed feature-state check stops the move.
            if (!Wizard.CheckFeatureState())
            {
                return false;
            }

            if (IsGrab)
            {
                // Forces the .img extension before the folder and file creation attempt, so the
                // file that is created matches the path that is kept.
                ImagePath = EngineHelper.AddChangeExtension(ImagePath, "img");
                // Try to create image
                if (!DSUtils.TryCreateFolderAndFile(ImagePath, true))
                {
                    return false;
                }

                // After the creation attempt, the name goes through the unique-name helper again.
                ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(EngineHelper.AddChangeExtension(ImagePath, "img"), false);
            }

            return base.MoveNextPageCommandExecute();
        }

        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            // Checks run in a fixed order: device selected, format rules, elevation, image path,
            // then the base class. The first failure sets the error text and icon and returns
            // false.
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
            {
                return true; // Skip validation in Demo
            }

            if (CurrentPhysicalDevice == null || CurrentPhysicalDevice.Value == null)
            {
                // The message shown for a missing device depends on whether WMI is available.
                if (IsWmiAvailiable)
                {
                    ErrorText.TranslationId = 8324;
                    ErrorMessageImage = System.Windows.MessageBoxImage.Error;
                }
                else
                {
                    ErrorText.TranslationId = 8799;
                    ErrorMessageImage = System.Windows.MessageBoxImage.Error;
                    ErrorDescription.TranslationId = 8800;
                }

                return false;
            }

            if (IsFormat)
            {
                if (CurrentPhysicalDevice.Value.IsReadOnly)
                {
                    ErrorText.TranslationId = 6298;
                    ErrorMessageImage = System.Windows.MessageBoxImage.Warning;
                    return false;
                }

                // A nonzero result is used directly as the translation id of the error.
                var result = Validators.ValidateVHDLabel(DriveLabel);
                if (result != 0)
                {
                    ErrorMessageImage = System.Windows.MessageBoxImage.Error;
                    ErrorText.TranslationId = result;
                    return false;
                }

                // FAT32 is refused for devices whose TotalSize is above this fixed threshold.
                if (FileSystem == HDDFS.FAT32 && CurrentPhysicalDevice.Value.TotalSize > 34340000000)
                {
                    ErrorMessageImage = System.Windows.MessageBoxImage.Warning;
                    ErrorText.TranslationId = 8789;
                    return false;
                }

                // The label length limit is 32 characters for NTFS and 11 for the other file
                // systems. For example, a 12-character label passes on NTFS but fails on FAT32.
                if (FileSystem == HDDFS.NTFS && DriveLabel.Count() > 32)
                {
                    ErrorMessageImage = System.Windows.MessageBoxImage.Error;
                    ErrorText.TranslationId = 8715;
                    return false;
                }

                if (FileSystem != HDDFS.NTFS && DriveLabel.Count() > 11)
                {
                    ErrorMessageImage = System.Windows.MessageBoxImage.Error;
                    ErrorText.TranslationId = 8716;
                    return false;
                }
            }

            // Blocks the move only when all three conditions hold: no administrator rights, a
            // version below Windows 8, and UAC turned off.
            if (!UACHelper.IsAdministrator && !UACHelper.IsWindows8OrHigher() && !UACHelper.IsUACTurnedOn())
            {
                ErrorText.TranslationId = 10040;
                ErrorMessageImage = System.Windows.MessageBoxImage.Warning;
                ErrorDescription.TranslationId = 8773;
                return false;
            }

            if (IsGrab && !WizardPageValidations.IsPathParamsValid(this))
            {
                return false;
            }

            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }
        #endregion

        #region Properties

        #region Static Properties

        // ReSharper disable once InconsistentNaming
        static private string ImageDefaultLabel = "NewImage";

        /// <summary>
        /// Static, so saved choices outlive the page instance and are shared by all instances.
        /// </summary>
        static private string saved_ImagePath;
        static private bool saved_IsGrab;
        static private HDDFS saved_FileSystem;
        #endregion

        #region BrowseImageFileModel Commands

        private RelayCommand _browseFile;

        public ICommand BrowseCommand
        {
            // Created on first access and reused after that.
            get { return _browseFile ?? (_browseFile = new RelayCommand(BrowseFile, BrowseFileCanExecute)); }
        }

        private void BrowseFile()
        {
            // The dialog is first seeded with the full current path.
            var sfd = new SaveFileDialog
            {
                FileName = ImagePath,
                Filter = EngineHelper.GetSingleReadMaskByExtension("img")
            };

            try
            {
                // FileInfo can throw on a malformed path, and the catch then falls back to the
                // default file name. The initial directory is set only when the folder exists.
                var dest = new FileInfo(ImagePath);
                if (dest.Directory != null && dest.Directory.Exists)
                {
                    sfd.InitialDirectory = dest.Directory.FullName;
                }

                sfd.FileName = dest.Name;
            }
            catch (Exception)
            {
                sfd.FileName = ImageDefaultLabel + ".img";
            }

            // A null dialog result counts as cancel and leaves ImagePath unchanged.
            if (sfd.ShowDialog() ?? false)
            {
                ImagePath = sfd.FileName;
            }
        }

        private bool BrowseFileCanExecute()
        {
            return true;
        }
        #endregion
        #endregion
    }
}
