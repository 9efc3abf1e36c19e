/*
 * Collects the settings for a drive held in RAM: size and unit, file system, volume label, whether
 * to format, and an optional VHD file to sync with. Property setters raise change notifications so
 * bound controls and NextIsEnabled are re-queried. CanMoveToNextPage runs an ordered chain of
 * checks, sets the error text and image, and for an existing sync VHD takes the size from the
 * image and locks the size and format controls. Field values persist between visits through static
 * fields and in wizard preferences through the profile methods. While the page is shown, a
 * one-second timer re-raises the RAM chart values.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows;
using EngineLib;
using DotNetCommon.Enums;
using JalraLia.NET.Common.Utils;
using DotNetCommon.Interfaces;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using DotNetCommon.ViewModel.Wizards.Pages.Base;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    /// <summary>
    /// RAM Drive Wizard Page View Model
    /// </summary>
    public class CreateRAMDiscVM : DTWizardPageBaseVM, IDeviceGraphicalInfo, IBrowseImageFileModel, ISizeSelectionControls, IDriveFormatting
    {
        #region Properties

        private SizeMeasurement _sizeMeasurement;
        private HDDFS _FileSystem;
        private string _driveLabel;
        private bool _isFormatting;
        private uint _size;

        private bool _isSizeSelectionEnabled;
        private string _freeRAMString;
        private bool _isSyncVHD;
        private string _imagePath;
        private bool _syncVhdExists;
        private bool _syncVHDRealTime;
        /// <summary>
        /// Static, so the values saved by SaveFieldStates are shared by every instance of this page
        /// and are read back by LoadFieldStates.
        /// </summary>
        private static HDDFS saved_FileSystem;
        private static SizeMeasurement saved_SizeMeasurement;
        private static uint saved_Size;
        private static string saved_DriveLabel;

        /// <summary>
        /// Volume label
        /// </summary>
        public string DriveLabel
        {
            get { return _driveLabel; }
            set
            {
                if (_driveLabel == value)
                    return;
                _driveLabel = value;
                OnPropertyChanged("DriveLabel");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// RAM Drive size
        /// </summary>
        public uint Size
        {
            get { return _size; }
            set
            {
                if (_size == value)
                    return;
                _size = value;
                OnPropertyChanged("Size");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Whether is enabled or not the selection of space
        /// </summary>
        public bool IsSizeSelectionEnabled
        {
            get { return _isSizeSelectionEnabled; }
            set
            {
                if (_isSizeSelectionEnabled == value)
                    return;
                _isSizeSelectionEnabled = value;
                OnPropertyChanged("IsSizeSelectionEnabled");
            }
        }

        /// <summary>
        /// Free MiB of RAM as string
        /// </summary>
        public string FreeRAMString
        {
            get { return _freeRAMString; }
            set
            {
                if (_freeRAMString == value)
                    return;
                _freeRAMString = value;
                OnPropertyChanged("FreeRAMString");
            }
        }


        /// <summary>
        /// Whether or not create RAM Drive formatted
        /// </summary>
        public bool IsFormatting
        {
            get { return _isFormatting; }
            set
            {
                if (_isFormatting == value)
                    return;
                _isFormatting = value;
                OnPropertyChanged("IsFormatting");
            }
        }

        /// <summary>
        /// Size measurement
        /// </summary>
        public SizeMeasurement SizeMeasurement
        {
            get { return _sizeMeasurement; }
            set
            {
                if (value == _sizeMeasurement)
                    return;
                _sizeMeasurement = value;
                OnPropertyChanged("SizeMeasurement");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Whether or not HDD is NTFS formatted
        /// </summary>
        public bool IsNTFSFormat
        {
            get { return FileSystem == HDDFS.NTFS; }
            set
            {
                // Returns early when the file system already matches the request, so nothing is
                // raised twice; true selects NTFS and false selects FAT32.
                if ((value && FileSystem == HDDFS.NTFS) || (!value && FileSystem == HDDFS.FAT32))
                    return;
                if (value)
                    FileSystem = HDDFS.NTFS;
                else
                    FileSystem = HDDFS.FAT32;

                OnPropertyChanged("IsNTFSFormat");
            }
        }

        /// <summary>
        /// Whether or not HDD is FAT32 formatted
        /// </summary>
        public bool IsFAT32Format
        {
            get { return FileSystem == HDDFS.FAT32; }
            set
            {
                // Mirrors IsNTFSFormat: false selects NTFS and true selects FAT32, so the two
                // flags always stay opposite.
                if ((!value && FileSystem == HDDFS.NTFS) || (value && FileSystem == HDDFS.FAT32))
                    return;
                if (!value)
                    FileSystem = HDDFS.NTFS;
                else
                    FileSystem = HDDFS.FAT32;

                OnPropertyChanged("IsFAT32Format");
            }
        }

        /// <summary>
        /// File system
        /// </summary>
        public HDDFS FileSystem
        {
            get { return _FileSystem; }
            set
            {
                if (_FileSystem == value)
                    return;
                _FileSystem = value;
                OnPropertyChanged("FileSystem");
                OnPropertyChanged("IsFAT32Format");
                OnPropertyChanged("IsNTFSFormat");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Free amount of RAM
        /// </summary>
        public long FreeRAM
        {
            // Queried on every read and never cached, so each read reflects the RAM free at that
            // moment; all size math in this class is in MiB.
            get { return PerformanceInfo.GetPhysicalAvailableMemoryInMiB(); }
        }

        /// <summary>
        /// Total amount of RAM
        /// </summary>
        public long TotalRAM
        {
            get { return PerformanceInfo.GetTotalMemoryInMiB(); }
        }

        /// <summary>
        /// Reccomended ammount of RAM
        /// </summary>
        public long ReccommendedRAM
        {
            // Seventy percent of free RAM, truncated; for example, 8000 MiB free gives 5600.
            get { return (long)(0.7 * FreeRAM); }
        }

        /// <summary>
        /// Whether or not sync VHD is enabled
        /// </summary>
        public bool IsSyncVHD
        {
            get
            {
                return _isSyncVHD;
            }
            set
            {
                if (_isSyncVHD == value)
                    return;
                _isSyncVHD = value;

                // Turning sync off also clears SyncVHDExists, so FormatVisibility goes back to
                // Visible.
                if (!_isSyncVHD)
                    SyncVHDExists = false;

                OnPropertyChanged("IsSyncVHD");
                OnPropertyChanged("FormatVisibility");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Path of VHD
        /// </summary>
        public string ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                if (_imagePath == value)
                    return;
                _imagePath = value;
                OnPropertyChanged("ImagePath");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Whe VHD exists
        /// </summary>
        public bool SyncVHDExists
        {
            get { return _syncVhdExists; }
            set
            {
                if (_syncVhdExists == value)
                    return;
                _syncVhdExists = value;
                OnPropertyChanged("SyncVHDExists");
                OnPropertyChanged("FormatVisibility");
            }
        }

        /// <summary>
        /// Whether or not is real time syncronized
        /// </summary>
        public bool SyncVHDRealTime
        {
            get { return _syncVHDRealTime; }
            set
            {
                if (_syncVHDRealTime == value)
                    return;
                _syncVHDRealTime = value;
                OnPropertyChanged("SyncVHDRealTime");
            }
        }

        /// <summary>
        /// FormatVisibility
        /// </summary>
        public Visibility FormatVisibility
        {
            get
            {
                // The formatting controls are hidden only when syncing to a VHD that already
                // exists, because the size and format then come from that image.
                if (IsSyncVHD && SyncVHDExists)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        #endregion

        #region Commands

        private RelayCommand _browse;

        public System.Windows.Input.ICommand BrowseCommand
        {
            // The command is created on first access and reused after that.
            get { return _browse ?? (_browse = new RelayCommand(Browse, BrowseCanExecute)); }
        }

        private void Browse()
        {
            var sd = new SaveFileDialog();

            sd.Title = DTLocalization.GetString(8794);
            sd.FileName = ImagePath;
            var extension = ".vhd";
            string description = DTLocalization.GetString(64590);
            // The dialog filter is the localized description followed by " (*.vhd)|*.vhd".
            description = description + " (*" + extension + ")|*" + extension;
            sd.Filter = description;
            // Choosing an existing file is allowed with no overwrite prompt; CanMoveToNextPage
            // later detects that file and treats it as an existing sync image.
            sd.CheckFileExists = false;
            sd.OverwritePrompt = false;

            try
            {
                // FileInfo throws on an empty or null path, such as the "" set by
                // SetInitialValues; the catch then suggests a default file name instead.
                var fi = new FileInfo(ImagePath);
                if (fi.Directory != null && fi.Directory.Exists)
                {
                    sd.InitialDirectory = fi.Directory.FullName;
                }
                sd.FileName = fi.Name;
            }
            catch (Exception)
            {
                sd.FileName = "NewSyncVHD.vhd";
            }

            // Process save file dialog box results
            if (sd.ShowDialog() == true)
            {
                // Only an accepted dialog changes ImagePath; cancelling leaves it as it was.
                ImagePath = sd.FileName;
            }
        }

        private bool BrowseCanExecute()
        {
            return true;
        }

        private DispatcherTimer _refreshTimer; 

        #endregion

        #region ctor

        public CreateRAMDiscVM(DTWizardBase wizard)
            : base(wizard)
        {
            // The timer is only created here; OnShowPage starts it and OnHidePage stops it, so the
            // page refreshes only while visible.
            _refreshTimer = new DispatcherTimer();
            _refreshTimer.Tick += (sender, args) =>
            {
                Refresh();
            };
            _refreshTimer.Interval = new TimeSpan(0, 0, 1);

            // The usage sentence is localized, so a language change re-raises it.
            TranslationManager.Instance.LanguageChanged += (sender, args) =>
            {
                OnPropertyChanged("DT10YouAreUsingSpaceStr");
            };
            
            // Adding or removing a virtual device can change whether a new one is allowed, so
            // NextIsEnabled is re-raised.
            EventAggregator.OnVirtualDeviceRemovedOrAdded += () =>
            {
                OnPropertyChanged("NextIsEnabled");
            };
        }

        #endregion

        #region Methods

        public override void SetInitialValues()
        {
            base.SetInitialValues();
            IsFormatting = true;
            ImagePath = "";
            FileSystem = HDDFS.NTFS;
            // The unit is set to MB before Size, because ReccommendedRAM is in MiB and Size is
            // read in the selected unit.
            SizeMeasurement = SizeMeasurement.MB;
            Size = (uint)ReccommendedRAM;
            RefreshRAMHintString();
            // Built with the invariant culture so the number has no group separators.
            FreeRAMString = ReccommendedRAM.ToString(CultureInfo.InvariantCulture) + " " + DTLocalization.GetString(9027);
            DriveLabel = "DT10Ram";
        }

        /// <summary>
        /// Save tab staus
        /// </summary>
        public override void SaveFieldStates()
        {
            // Only the file system, unit, size and label are kept; ImagePath and the sync flag are
            // not.
            base.SaveFieldStates();
            saved_FileSystem = FileSystem;
            saved_SizeMeasurement = SizeMeasurement;
            saved_Size = Size;
            saved_DriveLabel = DriveLabel;
        }

        /// <summary>
        /// Load tab status
        /// </summary>
        protected override void LoadFieldStates()

        {
            base.LoadFieldStates();
            // The image path is always cleared on reload rather than restored.
            ImagePath = "";
            FileSystem = saved_FileSystem;
            SizeMeasurement = saved_SizeMeasurement;
            Size = saved_Size;
            RefreshRAMHintString();
            DriveLabel = saved_DriveLabel;
        }

        public override void LoadFromProfile(bool resetData)
        {
            base.LoadFromProfile(resetData);

            if (resetData)
                ImagePath = "";

            // With no stored CreateRamPreferences, the page falls back to the defaults of
            // SetInitialValues.
            var preferences =
                Wizard.Preferences.GetPreferences(typeof (CreateRamPreferences)) as CreateRamPreferences;
            if (preferences == null)
            {
                SetInitialValues();
            }
            else
            {
                FileSystem = preferences.FileSystem;
                SizeMeasurement = preferences.SizeMeasurement;
                Size = preferences.Size;
                // The sync flag comes from the profile, but the image path does not, so a restored
                // sync choice starts with an empty path.
                IsSyncVHD = preferences.IsPersistent;
                RefreshRAMHintString();
                DriveLabel = preferences.Label;
            }
        }

        public override void SaveToProfile()
        {
            base.SaveToProfile();
            // ImagePath is not part of the stored preferences.
            var preferences = new CreateRamPreferences
            {
                Size = Size,
                IsPersistent = IsSyncVHD,
                Label = DriveLabel,
                FileSystem = FileSystem,
                SizeMeasurement = SizeMeasurement
            };
            Wizard.Preferences.AddPreferences(preferences);

        }


        /// <summary>
        /// Checks if can move to next page
        /// </summary>
        /// <returns></returns>
        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            // When the wizard is neither unlocked nor fully unlocked, every check is skipped and
            // moving on is allowed.
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
            {
                return true;
            }

            if (IsSyncVHD)
            {
                // Validate the ImagePath/name provided
                if (!WizardPageValidations.IsPathParamsValid(this))
                {
                    // An invalid path clears the existence flag so the formatting controls show
                    // again.
                    SyncVHDExists = false;
                    return false;
                }

                // Verificam daca syncvhd exista deja
                try
                {
                    // An existing file is treated as the sync image: its size replaces the user's,
                    // and size selection and formatting are turned off.
                    var fi = new FileInfo(ImagePath);
                    SyncVHDExists = fi.Exists;
                    if (SyncVHDExists)
                    {
                        IsSizeSelectionEnabled = false;
                        IsFormatting = false;
                        // An image the engine reports as in use blocks the page with a warning.
                        if (EngineHelper.IsImageInUse(fi.FullName))
                        {
                            ErrorMessageImage = MessageBoxImage.Warning;
                            ErrorText.TranslationId = 8790;
                            ErrorDescription.TranslationId = 8791;
                            return false;
                        }
                        IImageInfo imageInfo;
                        EngineHelper.DaemonEngine.GetImageInfo(fi.FullName, out imageInfo);
                        imageInfo.RefreshValidation(1);
                        double oneMBytes = Math.Pow(1024, 2);
                        // Bytes are converted to MiB and rounded up; for example, 104,857,601
                        // bytes is 100.000001 MiB, which gives 101. The backing fields are written
                        // directly, skipping the setters, and Size and SizeMeasurement are raised
                        // by hand below.
                        _size = (uint) Math.Ceiling(imageInfo.FileSize/oneMBytes);
                        _sizeMeasurement = SizeMeasurement.MB;
                        ErrorMessageImage = MessageBoxImage.Information;
                        ErrorText.TranslationId = 6118;
                        ErrorDescription.TranslationId = 6119;

                        // Forwarded as false to the final base call instead of the caller's value,
                        // together with the informational message set just above.
                        resetErrorState = false;
                        OnPropertyChanged("Size");
                        OnPropertyChanged("SizeMeasurement");
                    }
                    else
                    {
                        IsSizeSelectionEnabled = true;
                        IsFormatting = true;
                    }
                }
                catch (Exception)
                {
                    // Any failure reading the file or the image is handled as if the file were
                    // new.
                    IsSizeSelectionEnabled = true;
                    IsFormatting = true;
                }

                if (!WizardPageValidations.IsVHDSizeValid(this, true))
                    return false;
            }
            else
            {
                IsSizeSelectionEnabled = true;
                IsFormatting = true;
            }

            // The chart is refreshed before the size checks, so it shows current values even when
            // a check fails below.
            RefreshDeviceGraphicalInfo();

            // Size converted to MiB is 1024 raised to the distance between the selected unit and
            // MB in the enum; for example, 2 in a unit one step above MB gives 2048. Anything
            // under 12 MiB is rejected, so 10 MB fails.
            if (Size*Math.Pow(1024, SizeMeasurement - SizeMeasurement.MB) < 12)
            {
                ErrorMessageImage = MessageBoxImage.Exclamation;
                ErrorText.TranslationId = 8795;
                return false;
            }
            // The license check for another device runs only after the size passes.
            if (!LicenseUtils.CheckForNewDevice())
            {
                ErrorMessageImage = MessageBoxImage.Exclamation;
                ErrorText.TranslationId = 9142;
                ErrorDescription.TranslationId = 9143;
                return false;
            }

            if (IsFormatting)
            {
                // The label length limits apply only when formatting: 11 characters for FAT32 and
                // 32 for NTFS. A null label skips both, because the lifted comparison with null is
                // false.
                if (FileSystem == HDDFS.FAT32 && DriveLabel?.Count() > 11)
                {
                    ErrorMessageImage = MessageBoxImage.Error;
                    ErrorText.TranslationId = 8716;
                    return false;
                }
                if (FileSystem == HDDFS.NTFS && DriveLabel?.Count() > 32)
                {
                    ErrorMessageImage = MessageBoxImage.Error;
                    ErrorText.TranslationId = 8715;
                    return false;
                }
            }

            // A non-zero validator result is used directly as the translation id of the error.
            var valErr = Validators.ValidateVHDLabel(DriveLabel);
            if (valErr != 0)
            {
                ErrorMessageImage = MessageBoxImage.Error;
                ErrorText.TranslationId = valErr;
                return false;
            }

            // A size larger than the free RAM right now blocks the page.
            if (Size*Math.Pow(1024, SizeMeasurement - SizeMeasurement.MB) > FreeRAM)
            {
                ErrorMessageImage = MessageBoxImage.Exclamation;
                ErrorText.TranslationId =  8765;
                ErrorDescription.TranslationId = 8766;
                return false;
            }

            // This runs after every blocking check; an invalid profile still returns the base
            // result, but with resetErrorState false.
            if (!WizardPageValidations.IsProfileValid(this, typeof(CreateRamPreferences)))
                return base.CanMoveToNextPage(false, true);

            // Exceeding the recommendation is only informational and does not block. For example,
            // with 8000 MiB free, a size of 6000 passes the free RAM check but exceeds the 5600
            // recommendation.
            if (Size*Math.Pow(1024, SizeMeasurement - SizeMeasurement.MB) > ReccommendedRAM)
            {
                ErrorMessageImage = MessageBoxImage.Information;
                ErrorText.TranslationId = 8767;
                ErrorDescription.TranslationId = 8768;
                return base.CanMoveToNextPage(false, true);
            }
            
            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }

        private void RefreshRAMHintString()
        {
        }

        /// <summary>
        /// Called on each timer tick, so the RAM figures and chart follow changes in memory use.
        /// </summary>
        public override void Refresh()
        {
            RefreshRAMHintString();
            RefreshDeviceGraphicalInfo();
            base.Refresh();
        }

        /// <summary>
        /// Raising NextIsEnabled on show makes the button state reflect current conditions as soon
        /// as the page appears.
        /// </summary>
        public override void OnShowPage()
        {
            _refreshTimer.Start();
            OnPropertyChanged("NextIsEnabled");

            base.OnShowPage();
        }

        public override void OnHidePage()
        {
            _refreshTimer.Stop();
            base.OnHidePage();
        }




        /// <summary>
        /// MoveNext - Create RAM
        /// </summary>
        /// <returns></returns>
        public override bool MoveNextPageCommandExecute()
        {
            // The license check and the feature-state gate run before any file work; if the
            // feature check fails, nothing is created.
            BaseApp.m_License.CheckLicense(TCheckType.Regular);
            if (!Wizard.CheckFeatureState())
                return false;

            // The path is given a .vhd extension and its folder and file are set up. Only when the
            // image was not found as existing is the path replaced by
            // EngineHelper.CorrectPathAndGetUniqueFileName; an existing image keeps its path.
            if (IsSyncVHD)
            {
                // fix .vhd
                ImagePath = EngineHelper.AddChangeExtension(ImagePath, "vhd");

                // Check existem folder and create image file if it doesn't exist already
                if (!DSUtils.TryCreateFolderAndFile(ImagePath, true))
                    return false;

                // Change file name validation - if exists, return another valid file name
                if (!SyncVHDExists)
                    ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(ImagePath, false);

            }

            return base.MoveNextPageCommandExecute();
        }

        #endregion

        #region IDeviceGraphicalInfo Implementation

        /// <summary>
        /// Most chart visibilities are fixed; only the exceeded fill and the legend depend on
        /// state.
        /// </summary>
        public Visibility VisibilityFinalized
        {
            get { return Visibility.Collapsed; }
        }

        public Visibility VisibilityNoDeviceFill
        {
            get { return Visibility.Collapsed; }
        }
        public Visibility VisibilityCustomDeviceFill
        {
            get { return Visibility.Collapsed; }
        }
        public Visibility VisibilityEmptyDeviceFill
        {
            get { return Visibility.Visible; }
        }
        public Visibility VisibilityUsedSpaceFill
        {
            get
            {
                return Visibility.Visible;
            }
        }
        public Visibility VisibilityPlannedSpaceFill
        {
            get { return Visibility.Visible; }
        }
        public Visibility VisibilityExceededSpaceFill
        {
            get
            {
                // Hidden rather than Collapsed keeps the fill's layout space when nothing is
                // exceeded.
                return ExceededSpace > 0 ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility VisibilityLegend
        {
            get { return Wizard.IsWizardUnlocked ? Visibility.Visible : Visibility.Collapsed; }
        }
        public Visibility VisibilityFreeSpaceLegend
        {
            get { return Visibility.Visible; }
        }

        public Visibility VisibilityUsedSpaceLegend
        {
            get { return Visibility.Visible; }
        }
        public Visibility VisibilityPlannedSpaceLegend
        {
            get { return Visibility.Visible; }
        }

        public Visibility VisibilityExceededSpaceLegend
        {
            get { return Visibility.Visible; }
        }
        public string MediaTypeStr
        {
            get
            {
                return "RAM";
            }
        }

        public string MediaSizeStr
        {
            get
            {
                // TotalRAM is in MiB, so it is scaled to bytes for formatting; for example, 16384
                // MiB becomes 17,179,869,184 bytes.
                return " (" + EngineHelper.GetFileSizeString(TotalRAM*1024*1024) + ")";
            }
        }

        /// <summary>
        /// File system string
        /// </summary>
        public string FileSystemStr
        {
            get { return null; }
        }

        /// <summary>
        /// Available Space String
        /// </summary>
        public virtual string AvailableSpaceStr
        {
            get
            {
                return AvailableSpace.ToString() + " MB";
            }
        }

        /// <summary>
        /// Planned Space String
        /// </summary>
        public virtual string PlannedSpaceStr
        {
            get
            {
                return PlannedSpace.ToString() + " MB";
            }
        }

        /// <summary>
        /// Exceeded Space String
        /// </summary>
        public virtual string ExceededSpaceStr
        {
            get
            {
                // Negative values mean the drive fits, so they are shown as 0.
                long exceededSpace = ExceededSpace;
                if (exceededSpace < 0)
                    exceededSpace = 0;
                return exceededSpace.ToString() + " MB";
            }
        }

        /// <summary>
        /// Used Space String
        /// </summary>
        public virtual string UsedSpaceStr
        {
            get
            {
                return UsedSpace.ToString() + " MB";
            }

        }

        /// <summary>
        /// Drive Info Panel Status
        /// </summary>
        public DiscInfoPanelStatus InfoPanelStatus { get; set; }

        /// <summary>
        /// The setter ignores its value; the getter always returns the current free RAM.
        /// </summary>
        public long FreeSpace
        {
            get { return FreeRAM; }
            set { }
        }

        /// <summary>
        /// Maximum Capacity of the RAM
        /// </summary>
        public virtual long MaxSpace
        {
            // Free plus used equals TotalRAM, but each part queries memory separately, so the sum
            // can drift slightly between reads.
            get { return FreeSpace + UsedSpace; }
        }


        /// <summary>
        /// Available space
        /// </summary>
        public long AvailableSpace
        {
            get
            {
                // Free RAM minus the planned drive size in MiB, with negatives clamped to 0.
                long aSpace = (long)(FreeRAM - Size * Math.Pow(1024, SizeMeasurement - SizeMeasurement.MB));
                if (aSpace < 0)
                    aSpace = 0;
                return aSpace;
            }
        }

        public long UsedSpace
        {
            get
            {
                return TotalRAM - FreeRAM;
            }
            set { }
        }

        public long PlannedSpace
        {
            get
            {
                // The getter converts to MiB, but the setter writes the value to Size unchanged,
                // so it is read in whatever unit is selected.
                return (long)(Size * Math.Pow(1024, SizeMeasurement - SizeMeasurement.MB));
            }
            set
            {
                Size = (uint)value;
            }
        }

        /// <summary>
        /// Negative when the planned drive fits in free RAM; ExceededSpaceStr and
        /// VisibilityExceededSpaceFill both depend on its sign.
        /// </summary>
        public long ExceededSpace { get { return (long)(Size * Math.Pow(1024, SizeMeasurement - SizeMeasurement.MB) - FreeRAM); } }
        public double PlannedSpacePercentage
        {
            // Used RAM plus the planned drive as a share of total; for example, 16000 total, 8000
            // free and 4000 planned gives 75.
            get { return (((double)PlannedSpace + (double)TotalRAM - FreeRAM) / TotalRAM) * 100; }
        }

        public double UsedSpacePercentage
        {
            // The cast to double avoids integer division, which would otherwise give 0 for any
            // usage below total.
            get { return ((TotalRAM - FreeRAM) / (double)TotalRAM) * 100; }
        }

        /// <summary>
        /// Every chart value is computed on read, so each one must be re-raised for the view to
        /// fetch fresh numbers.
        /// </summary>
        public void RefreshDeviceGraphicalInfo()
        {
            OnPropertyChanged("PlannedSpacePercentage");
            OnPropertyChanged("UsedSpacePercentage");
            OnPropertyChanged("AvailableSpaceStr");
            OnPropertyChanged("PlannedSpaceStr");
            OnPropertyChanged("ExceededSpaceStr");
            OnPropertyChanged("UsedSpaceStr");
            OnPropertyChanged("VisibilityExceededSpaceFill");
            OnPropertyChanged("DT10YouAreUsingSpaceStr");
        }

        public string DT10YouAreUsingSpaceStr
        {
            get
            {
                // Returned if the localized lookup throws. If the lookup works but string.Format
                // throws, the unformatted template is returned instead, because the catch swallows
                // the exception.
                string result = "LOCALIZATION ERROR STRING BAD FORMAT";
                try
                {
                    result = DTLocalization.GetString(8980);
                    // Max minus used is free RAM, so this is free minus planned; for example, 8000
                    // free and 3000 planned gives 5000, and a negative result is shown as 0.
                    long av = MaxSpace - UsedSpace - PlannedSpace;
                    result = string.Format(result,
                        (av > 0 ? av.ToString() : "0") + " MB",
                        MaxSpace.ToString() + " MB");
                }
                catch (Exception)
                {
                }
                return result;
            }
        }
        #endregion

    }
}
