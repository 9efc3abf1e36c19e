/*
 * Backs a wizard page that writes a bootable image file to a USB device. Assigning ImagePath
 * drives everything else: the engine is asked whether the image holds Windows and which editions
 * it lists, DD mode is chosen from the file extension, the planned size is read, and
 * CheckFormatCondition then rebuilds the allowed file systems and boot types. The page's choices
 * are kept between page visits in static fields and are stored in the wizard's preferences.
 * CanMoveToNextPage validates the page; MoveNextPageCommandExecute rewrites mapped-drive paths to
 * UNC form, asks for a password until the image check succeeds, and confirms that space is
 * sufficient.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using JalraLia.NET.Common;
using JalraLia.NET.Common.AdminRightsFeatures;
using EngineLib;
using JalraLia.NET.Common.Localization;
using DotNetCommon.Enums;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.View.SecondaryWindows;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    /// <summary>
    /// Extends the USB device base page with image classification, Windows To Go edition selection
    /// and the password-aware image check.
    /// </summary>
    public class WriteBootImageToUSBVM : USBCollectionDeviceBaseVM, IBrowseImageFileModel 
    {
        #region Fields

        /// <summary>
        /// Passed to every engine image check. MoveNextPageCommandExecute fills it from the
        /// password dialog, and SetInitialValues, LoadFieldStates and a resetting profile load
        /// clear it to empty.
        /// </summary>
        public String Password;
        private string _imagePath;
        private bool _isLinuxImage;
        private bool _isWindowsToGo;
        private bool _isWindowImage;
        private bool _isDDMode;
        /// <summary>
        /// _isWindows and _isWindowsUEFI hold what the engine detected in CheckIsWindowsImage. They
        /// are separate from IsWindowImage, which a profile or the user can set.
        /// </summary>
        private bool _isWindows;
        private bool _isWindowsUEFI;
        /// <summary>
        /// Set only when the first edition listed in the image has a major version of 10 or more.
        /// </summary>
        private bool _isWindows10Image;

        /// <summary>
        /// Image size reported by the engine, kept only for Windows 10+ images and 0 otherwise.
        /// CheckFormatCondition uses it to decide whether FAT32 stays available.
        /// </summary>
        private long _installWindowsImageSize;
        private ViewModelItem<BootType> _bootType;
        private ViewModelItem<UsbType> _usbType;
        private ObservableCollection<ViewModelItem<UsbType>> _usbTypeEnum;
        /// <summary>
        /// Null until GetWindowsOsList first runs; each successful engine query replaces it with a
        /// new collection.
        /// </summary>
        private ObservableCollection<ViewModelItem<OSItem?>> _OSesList;
        private ViewModelItem<OSItem?> _selectedOS;
        
        /// <summary>
        /// These are static, so every instance of the page shares them: what SaveFieldStates stores
        /// is restored by LoadFieldStates on any later instance in the same process.
        /// </summary>
        private static bool saved_IsFormatting;
        private static bool saved_IsWindowImage;
        private static HDDFS saved_FileSystem;
        private static BootType saved_BootTypeItem;
        #endregion

        #region Browse command

        private RelayCommand _browseFile;

        /// <summary>
        /// Win32 call that returns 0 on success and writes the remote name of a local device into
        /// remoteName. length passes the buffer size in and is updated by the call.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        protected static extern Int32 WNetGetConnection(
                  [MarshalAs(UnmanagedType.LPTStr)] String localName,
                  [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName,
                  ref Int32 length);

        /// <summary>
        /// Turns a path on a mapped drive letter into a UNC path and returns false for anything
        /// else, leaving uncPath null. For example, "Z:\images\a.iso", with Z: mapped, becomes Z:'s
        /// remote name combined with "images\a.iso". localMountPath must not be null.
        /// </summary>
        public static bool GetUNCPath(String localMountPath, out String uncPath)
        {
            uncPath = null;

            int result;
            // The 512-character buffer receives the remote name; its capacity is passed by
            // reference as the size.
            StringBuilder resultSB = new StringBuilder(512);
            Int32 size = resultSB.Capacity;

            // only mapped drives will have a drive letter, so ignore anything else
            if (localMountPath.Length > 2 && localMountPath[1] == ':')
            {
                char c = Char.ToLowerInvariant(localMountPath[0]);
                if (c >= 'a' && c <= 'z')
                {
                    // Only the two-character drive part, such as "z:", is passed to the API.
                    if (0 == WNetGetConnection(localMountPath.Substring(0, 2),
                                               resultSB, ref size))
                    {
                        // GetFullPath normalises the path; stripping its root ("Z:\") leaves the
                        // relative part to append to the share.
                        string pathAfterRoot = Path.GetFullPath(localMountPath).Substring(Path.GetPathRoot(localMountPath).Length);
                        // TrimEnd strips trailing whitespace from the remote name before the
                        // relative part is joined on.
                        uncPath = Path.Combine(resultSB.ToString().TrimEnd(), pathAfterRoot);
                        return true;
                    }
                }
            }

            return false;
        }

        public ICommand BrowseCommand
        {
            // The command is created on first access and reused afterwards.
            get { return _browseFile ?? (_browseFile = new RelayCommand(BrowseFile, BrowseFileCanExecute)); }
        }

        private void BrowseFile()
        {
            OpenFileDialog opFile = new OpenFileDialog();
            opFile.CheckFileExists = true;
            // The filter comes from the engine helper and covers the bootable image types.
            opFile.Filter = EngineHelper.GetReadImageMask(ImagesType.BootableImages, null);

            // Opens the dialog in the folder of the current image. FileInfo throws for a null or
            // malformed path, which is caught, so the first browse simply uses the dialog's
            // default folder.
            try
            {
                FileInfo fileInfo = new FileInfo(ImagePath);
                if (fileInfo.Directory != null && fileInfo.Directory.Exists)
                {
                    opFile.InitialDirectory = fileInfo.Directory.FullName;
                }
            }
            catch (Exception)
            {
                //not a valid full path, whatever
            }

            // ShowDialog returns a nullable bool; a null result is treated as cancel. Assigning
            // ImagePath runs the full reclassification in its setter.
            if (opFile.ShowDialog().GetValueOrDefault())
            {
                ImagePath = opFile.FileName;
            }

        }

        private bool BrowseFileCanExecute()
        {
            return true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Created lazily with two entries, Installation and WindowsToGo. On first creation it also
        /// selects Installation. Several setters index [0] and rely on that entry being the
        /// Installation one.
        /// </summary>
        public ObservableCollection<ViewModelItem<UsbType>> UsbTypeEnum
        {
            get
            {
                if (_usbTypeEnum == null)
                {
                    _usbTypeEnum = new ObservableCollection<ViewModelItem<UsbType>>
                {
                    new ViewModelItem<UsbType>(DTLocalization.GetString(6283),UsbType.Installation),
                    new ViewModelItem<UsbType>(DTLocalization.GetString(6284),UsbType.WindowsToGo)
                };

                    UsbTypeItem = _usbTypeEnum[0];
                }
                return _usbTypeEnum;
            }
        }

        public ViewModelItem<UsbType> UsbTypeItem
        {
            get { return _usbType; }
            set
            {
                // Uses reference equality, so passing the same item object skips everything below,
                // including the Windows To Go recalculation.
                if (ReferenceEquals(_usbType, value))
                    return;

                _usbType = value;

                // Setting IsWindowsToGo reloads the edition list and rebuilds the boot types when
                // the flag changes. A null value would throw here.
                IsWindowsToGo = (_usbType.Value == UsbType.WindowsToGo);

                OnPropertyChanged("UsbTypeItem");
                OnPropertyChanged("NextIsEnabled");
            }
        }
        /// <summary>
        /// There is no equality guard, so assigning the same path again reruns every step below.
        /// </summary>
        public String ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;

                // Each new image starts as Installation. Selecting WindowsToGo is left to the user
                // afterwards.
                UsbTypeItem = UsbTypeEnum[0];

                // Linux is assumed by default, and only engine detection in CheckIsWindowsImage
                // clears it. Because the IsLinuxImage setter returns early when the value is
                // unchanged, its side effects run only if the flag was false before.
                IsLinuxImage = true;

                CheckIsWindowsImage();

                // Runs after Windows detection, so an .img or .bin file is in DD mode even when
                // the engine reports Windows.
                CheckIsDDMode();

                RecalculateImageSize();

                // Runs last, once the image kind, the Windows 10 flag and the image size are
                // known.
                CheckFormatCondition();

                OnPropertyChanged("ImagePath");
                OnPropertyChanged("CanWindowsToGo");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public bool CanWindowsToGo
        {
            // All three must hold: the user-facing Windows flag, a first edition of version 10 or
            // more, and a Windows 10 or later host.
            get { return ((_isWindowImage)&&(_isWindows10Image)&&(UACHelper.IsWindows10OrHigher())); }
        }

        public ViewModelItem<BootType> BootTypeItem
        {
            get
            {
                return _bootType;
            }
            set
            {
                if (ReferenceEquals(_bootType, value))
                    return;

                _bootType = value;
                OnPropertyChanged("BootTypeItem");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public bool IsWindowImage
        {
            get
            {
                return _isWindowImage;
            }
            set
            {
                // Returns early when the value is unchanged, so CheckFormatCondition runs only on
                // a real change.
                if (_isWindowImage==value)
                    return;

                //when user change from Windows Image to LinuxImage then we need to change FSAvailable
                _isWindowImage = value;
                CheckFormatCondition();

                OnPropertyChanged("IsWindowImage");
                OnPropertyChanged("CanWindowsToGo");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Reapplies the file system and boot type rules after any change to the image kind, the
        /// Windows To Go mode or the device.
        /// </summary>
        public override void CheckFormatCondition()
        {
            base.CheckFormatCondition();

            // Linux images always get FAT32 added back if missing and selected, even on a large
            // device.
            if (IsLinuxImage)
            {
                if (!FSAvailable.Contains(HDDFS.FAT32))
                    FSAvailable.Add(HDDFS.FAT32);

                FileSystem = HDDFS.FAT32;
            }

            // The current boot type is remembered, or GPTUEFI when none is selected, so it can be
            // reselected after the list is rebuilt.
            BootType prevBootType = BootType.GPTUEFI;

            if (BootTypeItem != null)
            {
                prevBootType = BootTypeItem.Value;
            }

            if (_isWindowsToGo)
                CreateBootTypeEnumForWinToGo();
            else
            {
                CreateBootTypeEnum(false);
                BootTypeItem = BootTypeEnum.FirstOrDefault(item => item.Value == BootType.GPTUEFI);
            }

            // Overrides the selection made above. If the remembered type is not in the rebuilt
            // list, FirstOrDefault makes BootTypeItem null.
            BootTypeItem = BootTypeEnum.FirstOrDefault(item => item.Value == prevBootType);


            /*set to NTFS with checking image version and with checking total size of flash drive */
            bool bEnableFAT32 = !(CurrentPhysicalDevice?.Value?.TotalSize > 34340000000);
            
            if (_isWindows10Image)
            {
                // A Windows 10+ image larger than 4294967296 bytes (2^32) also disables FAT32. For
                // example, 5000000000 bytes on a small device still forces NTFS.
                if (_installWindowsImageSize > 4294967296)
                    bEnableFAT32 = false;
            }

            // Linux images are exempt, so their FAT32 choice from above survives.
            if ((!bEnableFAT32) && (!IsLinuxImage))
            {
                FileSystem = HDDFS.NTFS;
                FSAvailable.Remove(HDDFS.FAT32);
            }

        }

        /// <summary>
        /// Null until GetWindowsOsList first runs; change notification comes from that method, not
        /// from this property.
        /// </summary>
        public ObservableCollection<ViewModelItem<OSItem?>> OSesList => _OSesList;

        public ViewModelItem<OSItem?> SelectedOS
        {
            get
            {
                return _selectedOS;
            }
            set
            {
                // Uses a reference check, so a new wrapper holding an equal OSItem still counts as
                // a change.
                if (ReferenceEquals(_selectedOS,value))
                    return;
               
                _selectedOS = value;
                OnPropertyChanged("SelectedOS");
            }
        }

        public bool IsWindowsToGo
        {
            get
            {
                return _isWindowsToGo;
            }
            set
            {
                if (_isWindowsToGo==value)
                    return;

                // The flag is stored before the edition list is reloaded, so IsVisibleOSVersion
                // already sees the new value when GetWindowsOsList raises its notification.
                _isWindowsToGo = value;
                GetWindowsOsList();

                // Windows To Go preselects MBRUEFIBIOS; Installation preselects GPTUEFI.
                if (_isWindowsToGo)
                {
                    CreateBootTypeEnumForWinToGo();
                    BootTypeItem = BootTypeEnum.FirstOrDefault(item => item.Value == BootType.MBRUEFIBIOS);
                }
                else
                {
                    CreateBootTypeEnum(false);
                    BootTypeItem = BootTypeEnum.FirstOrDefault(item => item.Value == BootType.GPTUEFI);
                }

                OnPropertyChanged("IsWindowsToGo");
                OnPropertyChanged("IsVisibleControls");
                OnPropertyChanged("IsVisibleOSVersion");
                // FileSystem and DriveLabel are announced because the base model's values may
                // depend on the mode, even though this setter does not assign them.
                OnPropertyChanged("FileSystem");
                OnPropertyChanged("DriveLabel");
            }
        }

        public bool IsVisibleControls
        {
            get
            {
                // The extra controls are shown only in DD mode.
                return IsDDMode;
            }
        }

        public bool IsVisibleOSVersion
        {
            get {
                // True only in Windows To Go mode with at least one edition loaded.
                return ((IsWindowsToGo)&&(OSesList!=null)&&(OSesList.Count>0));
            }
        }

        public bool IsLinuxImage
        {
            get {
                return _isLinuxImage;
            }
            set
            {
                if (_isLinuxImage==value)
                    return; 

                // The flag is stored before CheckFormatCondition runs, because that method and
                // DriveLabel read it.
                _isLinuxImage = value;

                if (_isLinuxImage)
                {
                    // The Installation entry's display text gains a second translated part for
                    // Linux images and drops it again otherwise.
                    UsbTypeEnum[0].DisplayName = DTLocalization.GetString(6283)+" / " + DTLocalization.GetString(6651);
                    UsbTypeItem = UsbTypeEnum[0];
                }
                else
                {
                    UsbTypeEnum[0].DisplayName = DTLocalization.GetString(6283);
                }

                // Recomputing the formats here means every Linux/Windows switch refreshes FAT32
                // availability and the boot type list.
                CheckFormatCondition();

                OnPropertyChanged("IsLinuxImage");
                OnPropertyChanged("CanWindowsToGo");
                OnPropertyChanged("DriveLabel");
                OnPropertyChanged("NextIsEnabled");
            }
        }
        
        public bool IsDDMode
        {
            get
            {
                return _isDDMode;
            }
            set
            {
                if (_isDDMode==value)
                    return;

                _isDDMode = value;
                // Any DD mode change forces the Installation USB type.
                UsbTypeItem = UsbTypeEnum[0];
                
                OnPropertyChanged("IsDDMode");
                OnPropertyChanged("CanWindowsToGo");
                OnPropertyChanged("IsVisibleControls");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public override string DriveLabel
        {
            get
            {
                // A Linux image reports an empty label, so the label checks in CheckLabel validate
                // "", while the setter still stores the user's value in the base.
                if (IsLinuxImage)
                    return ("");
                else
                    return (base.DriveLabel);
            }
            set
            {
                base.DriveLabel = value;
            }
        }
        
        #endregion

        #region Constructors

        /// <summary>
        /// exFAT is removed once, at construction. Later rebuilds in this class only add or remove
        /// FAT32.
        /// </summary>
        public WriteBootImageToUSBVM(DTWizardBase wizard) : base(wizard)
        {
               
            FSAvailable.Remove(HDDFS.exFAT);
        }


        #endregion



        #region BaseImplementations

        /// <summary>
        /// Defaults when no preferences exist: formatting on, Windows image, NTFS and GPTUEFI, with
        /// the password cleared.
        /// </summary>
        public override void SetInitialValues()
        {
            base.SetInitialValues();
            
            IsFormatting = true;
            IsWindowImage = true;
            FileSystem = HDDFS.NTFS;
            BootTypeItem = BootTypeEnum.FirstOrDefault(item => item.Value == BootType.GPTUEFI);
            Password = "";
        }

        /// <summary>
        /// Restores the static snapshot, except that the image kind is always reset to Windows
        /// rather than taken from the saved value.
        /// </summary>
        protected override void LoadFieldStates()
        {
            base.LoadFieldStates();
            
            IsFormatting = saved_IsFormatting;
            IsWindowImage = true;
            FileSystem = saved_FileSystem;
            // Gives null if the saved boot type is not in the current list.
            BootTypeItem = BootTypeEnum.FirstOrDefault(item => item.Value == saved_BootTypeItem);
            Password = "";
        }


        public override void SaveFieldStates()
        {
            base.SaveFieldStates();

            saved_IsFormatting = IsFormatting;
            saved_IsWindowImage = IsWindowImage;
            saved_FileSystem = FileSystem;
            // Needs BootTypeItem to be non-null.
            saved_BootTypeItem = BootTypeItem.Value;
        }
        
        public override void LoadFromProfile(bool resetData)
        {
            base.LoadFromProfile(resetData);

            // The preferences are looked up by type; a missing entry falls back to
            // SetInitialValues.
            WriteImageUSBPreferences prefs = this.Wizard.Preferences.GetPreferences(typeof(WriteImageUSBPreferences)) as WriteImageUSBPreferences;

            if (prefs == null)
            {//set Initial Values
                SetInitialValues();
                return;
            }

            if (resetData)
                Password = "";

            IsFormatting = prefs.IsFormatting;
            // Each of these three setters can rerun CheckFormatCondition, which resets the file
            // system and boot type. That is why FileSystem and BootTypeItem from the profile are
            // applied after them.
            IsWindowImage = (prefs.OSType == OSImageType.WindowsOSImage); 
            IsLinuxImage = (prefs.OSType == OSImageType.LinuxOSImage);
            IsDDMode = (prefs.OSType == OSImageType.DDMode);
            FileSystem = prefs.FileSystem;
            BootTypeItem = BootTypeEnum.FirstOrDefault(item => item.Value == prefs.BootType);
        }

        public override void SaveToProfile()
        {
            base.SaveToProfile();

            WriteImageUSBPreferences prefs = new WriteImageUSBPreferences()
            {
                IsFormatting = IsFormatting,
                FileSystem = FileSystem,
                BootType = BootTypeItem.Value,
                OSType = IsWindowImage ? OSImageType.WindowsOSImage : (IsLinuxImage ? OSImageType.LinuxOSImage : OSImageType.DDMode)
            };

            Wizard.Preferences.AddPreferences(prefs);
        }

        /// <summary>
        /// Returns an error state through ErrorText and ErrorMessageImage, checking in a fixed
        /// order and stopping at the first failure.
        /// </summary>
        public override bool CanMoveToNextPage(bool resetErrorState = true,bool notifyLinkedModel = true)
        {
            // When the wizard is neither unlocked nor fully unlocked, the page passes without any
            // validation.
            if ((!Wizard.IsWizardUnlocked) && (!Wizard.FullyUnlocked))
                return true;

            if (!base.CanMoveToNextPage(false, notifyLinkedModel))
                return false;

            // Blocks a non-administrator on a host older than Windows 8 when UAC is off.
            if (!UACHelper.IsAdministrator && !UACHelper.IsWindows8OrHigher() && !UACHelper.IsUACTurnedOn())
            {
                ErrorText.TranslationId = 10040;
                ErrorMessageImage = MessageBoxImage.Exclamation;
                ErrorDescription.TranslationId = 8773;
                return false;
            }


            if (!WizardPageValidations.IsPathParamsForExistingImageValid(this))
                return(false);

            // The user chose Windows, but the engine found no Windows in the image.
            if ((IsWindowImage) && (!_isWindows))
            {
                ErrorMessageImage = MessageBoxImage.Hand;
                ErrorText.TranslationId = 6334;
                return false;
            }

            // Every mode except DD requires an .iso file, compared after trimming and
            // lower-casing.
            string extention = Path.GetExtension((_imagePath.Trim().ToLower()));
            if (( (!IsDDMode) && (extention!= ".iso")))
            {
                ErrorText.TranslationId = 6299;
                ErrorMessageImage = MessageBoxImage.Exclamation;
                return false;
            }

            // An image without UEFI support rejects the GPTUEFI and MBRUEFI boot types, except in
            // Windows To Go mode.
            if ((IsWindowImage) && (!_isWindowsUEFI) && (!IsWindowsToGo))
            {
                if ((BootTypeItem.Value == BootType.GPTUEFI) || (BootTypeItem.Value == BootType.MBRUEFI))
                {
                    ErrorText.TranslationId = 6308;
                    ErrorMessageImage = MessageBoxImage.Exclamation;
                    return false;
                }
            }

            if (!CheckLabel())
                return (false);

            // The device value is read directly here; the base check earlier in this method is
            // relied on to have handled the device selection.
            long availableSpace = CurrentPhysicalDevice.Value.TotalFreeSpace;
            
            MountResult res = MountResult.mrFailed;
            // mrFailed stops with an error, while mrInvalidPassword and mrSuccess end the loop;
            // any other result repeats the check. An invalid password is allowed through here
            // because the prompt happens in MoveNextPageCommandExecute.
            do
            {
                EngineHelper.DaemonEngine.GetMediaManager().CheckImageFile(ImagePath, Password, availableSpace, out res);

                if (res == MountResult.mrFailed)
                {
                    ErrorText.TranslationId = 8147;
                    return (false);
                }
            } while ((res != MountResult.mrInvalidPassword) && (res != MountResult.mrSuccess));
            
            // Sets translation 6167 with the Asterisk image before the final base call; the size
            // warning below can replace it.
            ErrorText.TranslationId = 6167;
            ErrorMessageImage = MessageBoxImage.Asterisk;
           
            if (!WizardPageValidations.IsProfileValid(this, typeof(WriteImageUSBPreferences)))
                return base.CanMoveToNextPage(false, true);
            
            // A device under 16000000000 bytes in Windows To Go mode only sets a warning, and the
            // method still returns the base result rather than false.
            if ((CurrentPhysicalDevice.Value.TotalSize < 16000000000) && (IsWindowImage) && (UsbTypeItem.Value == UsbType.WindowsToGo))
            {
                ErrorMessageImage = MessageBoxImage.Exclamation;
                ErrorText.TranslationId = 6297;
            }
                
            return base.CanMoveToNextPage(false,true);
        }


        /// <summary>
        /// Skipped in DD mode. The validator returns 0 for a valid label, or a translation id that
        /// is shown as the error.
        /// </summary>
        private bool CheckLabel()
        {
            
            if (!IsDDMode)
            {
                int errorId = Validators.ValidateVHDLabel(DriveLabel);
                if (errorId != 0)
                {
                    ErrorMessageImage = MessageBoxImage.Hand;
                    ErrorText.TranslationId = errorId;
                    return (false);
                }

                if (FileSystem == HDDFS.NTFS)
                {
                    // NTFS labels are limited to 32 characters; LINQ Count() counts the string's
                    // chars.
                    if (DriveLabel.Count() > 32)
                    {
                        ErrorMessageImage = MessageBoxImage.Hand;
                        ErrorText.TranslationId = 8715;
                        return (false);
                    }
                }
                if (FileSystem == HDDFS.FAT32)
                {
                    // FAT32 labels are limited to 11 characters, so a 12-character label fails
                    // with 8716.
                    if (DriveLabel.Count() > 11)
                    {
                        ErrorMessageImage = MessageBoxImage.Hand;
                        ErrorText.TranslationId = 8716;
                        return (false);
                    }
                }
            }  
            return (true);
        }


        public override bool MoveNextPageCommandExecute()
        {
            // Licence and feature checks run before any engine work.
            BaseApp.m_License.CheckLicense(TCheckType.Regular);

            if (!Wizard.CheckFeatureState())
                return false;

            MountResult result = MountResult.mrFailed;
            String uncPath;
            // Assigns the backing field instead of the property, so the classification in the
            // ImagePath setter does not rerun (it would reset UsbTypeItem to Installation); only
            // the notification is raised.
            if (GetUNCPath(ImagePath,out uncPath))
            {
                _imagePath = uncPath;
                OnPropertyChanged("ImagePath");
            }

            // attempt counts password prompts. The "wrong password" message appears only from the
            // second invalid result on, because the first one just means a password is needed.
            int attempt = 0;
            do
            {
                // Free space is read again on each pass.
                long availableSpace = CurrentPhysicalDevice.Value.TotalFreeSpace;
                (EngineHelper.DaemonEngine.GetMediaManager()).CheckImageFile(ImagePath, Password, availableSpace, out result);

                if (result == MountResult.mrFailed)
                {
                    DTMessageBox.Show(
                        Wizard.WizardWindow,
                        DTLocalization.GetString(8147),
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return (false);
                }

                if (result == MountResult.mrInvalidPassword)
                {
                    if (attempt != 0)
                    {
                        DTMessageBox.Show(
                          Wizard.WizardWindow,
                          DTLocalization.GetString(1515),
                          MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    TCDevicePasswordRequest passwordRequestWindow = new TCDevicePasswordRequest();
                    passwordRequestWindow.Owner = Application.Current.MainWindow;
                    passwordRequestWindow.ShowDialog();
                    // Anything other than OK from the dialog cancels the move.
                    if ((passwordRequestWindow != null) && (passwordRequestWindow.WindowResult != MessageBoxResult.OK))
                        return (false);

                    Password = passwordRequestWindow.Password;
                    attempt++;
                }
            } while (result != MountResult.mrSuccess);
          

            // DD mode skips both space checks below.
            if ((!_isDDMode)&&(InfoPanelStatus == DiscInfoPanelStatus.ExceededSpaceShow))
            {
                DTMessageBox.Show(this.Wizard.WizardWindow, DTLocalization.GetString(4438), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // A 7% margin is added to the planned size. For example, PlannedSpace 1000 gives 1070;
            // against a MaxSpace of 1050 the user is asked, and answering No cancels the move.
            if ((!_isDDMode)&&(PlannedSpace * 1.07 > MaxSpace))
            {
                if (DTMessageBox.Show(this.Wizard.WizardWindow, DTLocalization.GetString(8798), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return false;
            } 
            



            return base.MoveNextPageCommandExecute();
        }

        #region  Windows to Go. WIM

      

        /// <summary>
        /// Describes one Windows edition from the image. Equals and GetHashCode use all four
        /// fields, while == and != compare only name and index.
        /// </summary>
        public struct OSItem: IEquatable<OSItem>
        {
            public string name;
            public int index;
            public int majorversion;
            public int minorversion;

            public override bool Equals(object obj)
            {
                if (obj is OSItem)
                {
                    var other = (OSItem)obj;
                    return Equals(other);
                }
                return false;
            }

            public bool Equals(OSItem other)
            {
                return name == other.name &&
                       index == other.index &&
                       majorversion == other.majorversion &&
                       minorversion == other.minorversion;
            }

            public override int GetHashCode()
            {
                // Combines the fields one after another with a fixed seed and multiplier, in the
                // same field order as Equals.
                var hashCode = -770176063;
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(name);
                hashCode = hashCode * -1521134295 + index.GetHashCode();
                hashCode = hashCode * -1521134295 + majorversion.GetHashCode();
                hashCode = hashCode * -1521134295 + minorversion.GetHashCode();
                return hashCode;
            }

            public static bool operator ==(OSItem item1, OSItem item2)
            {
                return (item1.name == item2.name) && (item1.index == item2.index);
            }
            public static bool operator !=(OSItem item1, OSItem item2)
            {
                return (item1.name != item2.name) || (item1.index != item2.index);
            }
        }

    

        /// <summary>
        /// Asks the engine for the editions in the current image and selects the first one. When
        /// the engine returns null, _OSesList keeps its previous contents and only SelectedOS is
        /// cleared.
        /// </summary>
        private void GetWindowsOsList()
        {
            IOSesList OSList;
            (EngineHelper.DaemonEngine.GetMediaManager()).GetWindowsOsListFromImage( ImagePath, out OSList);

            if (OSList != null)
            {
                _OSesList =  new ObservableCollection<ViewModelItem<OSItem?>>();
                for (var i = 0; i < OSList.Count; i++)
                {
                    string name;
                    int index;
                    int majorversion;
                    int minorversion;
                    // GetItem fills the four out values for position i.
                    OSList.GetItem(i, out name, out index, out majorversion, out minorversion);
                    // Each edition's name is shown as the item's display text.
                    _OSesList.Add(new ViewModelItem<OSItem?>(name, new OSItem() { name = name, index= index, majorversion= majorversion, minorversion = minorversion }));
                }
                if (OSList.Count != 0)
                    SelectedOS = _OSesList[0];
                else
                    SelectedOS = null;
            }
            else
                SelectedOS = null;

            
            OnPropertyChanged("OSesList");
            OnPropertyChanged("IsVisibleOSVersion");
        }

        #endregion
        #region VHD Methods
        /// <summary>
        /// The engine reports its flags as integers, and any non-zero value counts as true. The
        /// size and the Windows 10 flag are reset on each call, so they only carry over when
        /// detection confirms them.
        /// </summary>
        private void CheckIsWindowsImage()
        {
            Int32 isWindows;
            Int32 isWindowsUEFI;
            Int64 imageSize;
            EngineHelper.DaemonEngine.GetMediaManager().IsWindowsImage(ImagePath, out isWindows, out isWindowsUEFI, out imageSize);
            _isWindows = (isWindows != 0);
            _isWindowsUEFI = (isWindowsUEFI != 0);
            _installWindowsImageSize = 0;
            _isWindows10Image = false;

            if (_isWindows)
            {
                // Windows is only ever switched on here; when the engine finds no Windows,
                // IsWindowImage and IsLinuxImage are left as they were.
                IsLinuxImage = false;
                IsWindowImage = true;

                GetWindowsOsList();

                if (_OSesList != null && _OSesList.Count > 0)
                {
                    // Only the first edition decides. A major version of 10 stores the size and
                    // sets the flag, while 6 leaves the size at 0.
                    if (_OSesList[0].Value.Value.majorversion >= 10)
                    {
                        _isWindows10Image = true;
                        _installWindowsImageSize = imageSize;
                    }
                }
            }
        }


        private void CheckIsDDMode()
        {
            // The extension is trimmed and lower-cased first, so "Disk.IMG " gives ".img".
            string extention = Path.GetExtension((_imagePath.Trim().ToLower()));
            // DD mode follows the chosen image: on for .img and .bin, off for any other.
            IsDDMode = (extention == ".img") || (extention == ".bin");
        }

        private void RecalculateImageSize()
        {
            try
            {
                IImageInfo imageInfo;
                // For network images the validation is refreshed before the size is read.
                EngineHelper.DaemonEngine.GetImageInfo(_imagePath, out imageInfo);
                if ((imageInfo != null) && (imageInfo.ImageValidation == ImageValidation.ivNetImage))
                {
                    imageInfo.RefreshValidation(1);
                }
                // If the engine call throws, or imageInfo is null so reading FileSize throws, the
                // catch sets PlannedSpace to 0.
                PlannedSpace = imageInfo.FileSize;
            }
            catch (Exception)
            {
                PlannedSpace = 0;
            }
        }
        #endregion

        public override bool NextButtonUacRequired
        {
            get
            {
                // Mirrors the lock check in CanMoveToNextPage: a locked wizard needs no elevation
                // for Next.
                if ((!Wizard.IsWizardUnlocked) && (!Wizard.FullyUnlocked))
                    return false;

                return true;
            }
        }

        public bool IsCreatorsUpdateOrHigher()
        {
            
            var version = Environment.OSVersion.Version;
            // Checks only the build number, comparing it with 15063; the major and minor versions
            // are ignored.
            return version.Build >= 15063;
        }

        public override Visibility VisibilityUsedSpaceLegend
        {
            // Both space legends are always hidden on this page.
            get { return Visibility.Collapsed; }
        }

        public override Visibility VisibilityFreeSpaceLegend
        {
            get { return Visibility.Collapsed; }
        }
        #endregion
    }
}
