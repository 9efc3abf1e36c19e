/*
 * Shows the selected USB drive's space as a bar with a legend, and holds a drive label and a
 * boot-type list on top of the base USB device page. Changing the selection, the formatting flag
 * or the planned space each reruns SetDiscInfoStatus. That method recomputes FreeSpace and
 * UsedSpace from the selected UsbInfo and picks one DiscInfoPanelStatus. Setting that status
 * raises change notifications for every visibility, percentage and size string, and those getters
 * read back the same space figures. The label is kept across back-navigation in a static field,
 * written to and read from the wizard profile, and reset to empty by SetInitialValues.
 * CanMoveToNextPage rejects a missing or read-only device, flags unready or non-FAT32/NTFS drives
 * for formatting, and then defers to the base check.
 */
using JalraLia.NET.Common.Localization;
using DotNetCommon.Enums;
using DotNetCommon.Interfaces;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace DotNetCommon.ViewModel.Wizards.Pages.Base
{
    /// <summary>
    /// MaxSpace, the percentages and the media strings fall back to 0 or null while no real device
    /// is selected.
    /// </summary>
    public class USBCollectionDeviceBaseVM : USBDeviceBaseVM, IDeviceGraphicalInfo, IDriveFormatting
    {
        #region Progress Info Panel
        private bool _isFormatting = false;
        /// <summary>
        /// Turning formatting on makes SetDiscInfoStatus treat the drive as empty: UsedSpace
        /// becomes 0 and, with nothing planned, the panel shows the empty state. It also changes
        /// how AvailableSpace and the warning string count space.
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
                OnPropertyChanged("NextIsEnabled");
                OnPropertyChanged("NextButtonUacRequired");
                SetDiscInfoStatus();
            }
        }
        #endregion Progress Info Panel

        #region FileName
        private string _driveLabel;
        /// <summary>
        /// Any change re-raises NextIsEnabled so that bindings re-read whether the page may
        /// advance.
        /// </summary>
        public virtual string DriveLabel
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
        #endregion FileName

        #region GPT MBR
        private ObservableCollection<ViewModelItem<BootType>> _bootTypeEnum;
        /// <summary>
        /// Built on first read with the default three entries, unless a Create method has already
        /// filled the list.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ViewModelItem<BootType>> BootTypeEnum
        {
            get
            {
                if (_bootTypeEnum == null)
                    CreateBootTypeEnum();
                return _bootTypeEnum;
            }
        }
        #endregion GPT MBR

        #region Device Combo
        /// <summary>
        /// The base setter ignores an unchanged value, but SetDiscInfoStatus still runs here on
        /// every assignment. The space figures and panel state therefore follow the selection even
        /// when the same item is assigned again.
        /// </summary>
        public override ViewModelItem<UsbInfo> CurrentPhysicalDevice
        {
            get
            {
                return _currentPhysicalDevice;
            }
            set
            {
                base.CurrentPhysicalDevice = value;
                SetDiscInfoStatus();
            }
        }
        #endregion Device Combo

        #region MoveBack Actions
        /// <summary>
        /// Resets the label to empty; LoadFromProfile also lands here when the profile has no entry
        /// for this page.
        /// </summary>
        public override void SetInitialValues()
        {
            base.SetInitialValues();
            DriveLabel = string.Empty;
        }

        /// <summary>
        /// saved_DriveLabel is static, so one saved label is shared by every instance of this class
        /// and its subclasses; LoadFieldStates restores it.
        /// </summary>
        public override void SaveFieldStates()
        {
            base.SaveFieldStates();
            saved_DriveLabel = DriveLabel;
        }
        #endregion MoveBack Actions

        #region MoveBack Actions
        protected override void LoadFieldStates()
        {
            base.LoadFieldStates();
            DriveLabel = saved_DriveLabel;
        }
        #endregion MoveBack Actions

        #region Profiling
        /// <summary>
        /// Adds a new preferences object that holds only the label; how an earlier entry of the
        /// same type is handled is up to AddPreferences.
        /// </summary>
        public override void SaveToProfile()
        {
            base.SaveToProfile();

            var prefs = new USBCollectionDevicePreferences { Label = DriveLabel };
            Wizard.Preferences.AddPreferences(prefs);
        }

        /// <summary>
        /// Base values load first. If the entry is missing or of another type, the as cast yields
        /// null and the page is reset rather than keeping the previous label.
        /// </summary>
        public override void LoadFromProfile(bool resetData)
        {
            base.LoadFromProfile(resetData);

            var prefs = Wizard.Preferences.GetPreferences(typeof(USBCollectionDevicePreferences)) as USBCollectionDevicePreferences;
            if (prefs == null)
            {
                SetInitialValues();
                return;
            }

            DriveLabel = prefs.Label;
        }
        #endregion Profiling

        #region Restrictions
        /// <summary>
        /// Checks run in order and the first failure wins: no device, then read-only, then the base
        /// rules. A null Value is what the searching and please-insert placeholders carry.
        /// </summary>
        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            if (CurrentPhysicalDevice == null || CurrentPhysicalDevice.Value == null)
            {
                // Without WMI the list holds only the placeholder, so this message also sets a
                // description.
                if (IsWmiAvailiable)
                {
                    ErrorText.TranslationId = (int)StringId.PleaseInsert;
                    ErrorMessageImage = MessageBoxImage.Error;
                }
                else
                {
                    //Only manually select a device from the "Devices" box
                    ErrorText.TranslationId = (int)StringId.WMIPleaseInsert;
                    ErrorMessageImage = MessageBoxImage.Error;
                    ErrorDescription.TranslationId = (int)StringId.WMIPleaseInsertDesc;
                }

                return false;
            }

            // IsReadOnly comes from the WMI Access value gathered during the device refresh.
            if (CurrentPhysicalDevice.Value.IsReadOnly)
            {
                ErrorText.TranslationId = (int)StringId.ErrFinAppended;
                ErrorMessageImage = MessageBoxImage.Warning;
                return false;
            }

            // A drive that is not ready, or that uses any format other than FAT32 or NTFS
            // (compared in lower case), is flagged for formatting. This also zeroes UsedSpace
            // through SetDiscInfoStatus, but it does not block the page.
            if (CurrentPhysicalDevice.Value.IsReady == false || (CurrentPhysicalDevice.Value.DriveFormat.ToLower() != "fat32" && CurrentPhysicalDevice.Value.DriveFormat.ToLower() != "ntfs"))
                IsFormatting = true;

            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }
        #endregion Restrictions

        #region IDeviceGraphicalInfo implementation
        /// <summary>
        /// Every assignment, even of the same value, refreshes every bound visibility, percentage
        /// and string.
        /// </summary>
        public DiscInfoPanelStatus InfoPanelStatus
        {
            get
            {
                return _discInfoPanelStatus;
            }
            set
            {
                _discInfoPanelStatus = value;
                RefreshDeviceGraphicalInfo();
            }
        }

        /// <summary>
        /// Only raises notifications; the getters compute their values from InfoPanelStatus and the
        /// space properties when read.
        /// </summary>
        public void RefreshDeviceGraphicalInfo()
        {
            OnPropertyChanged("VisibilityNoDeviceFill");
            OnPropertyChanged("VisibilityEmptyDeviceFill");
            OnPropertyChanged("VisibilityUsedSpaceFill");
            OnPropertyChanged("VisibilityPlannedSpaceFill");
            OnPropertyChanged("VisibilityExceededSpaceFill");
            OnPropertyChanged("VisibilityLegend");
            OnPropertyChanged("VisibilityFreeSpaceLegend");
            OnPropertyChanged("VisibilityUsedSpaceLegend");
            OnPropertyChanged("VisibilityPlannedSpaceLegend");
            OnPropertyChanged("VisibilityExceededSpaceLegend");

            OnPropertyChanged("PlannedSpacePercentage");
            OnPropertyChanged("UsedSpacePercentage");

            OnPropertyChanged("AvailableSpaceStr");
            OnPropertyChanged("UsedSpaceStr");
            OnPropertyChanged("PlannedSpaceStr");
            OnPropertyChanged("ExceededSpaceStr");
            OnPropertyChanged("MediaTypeStr");
            OnPropertyChanged("MediaSizeStr");
            OnPropertyChanged("FileSystemStr");
            OnPropertyChanged("DT10YouAreUsingSpaceStr");
        }

        /// <summary>
        /// Recomputes the space figures, then picks one panel state by priority: no device, empty
        /// (only with nothing planned), exceeded, planned, used; if no branch matches, the previous
        /// state stays. Example: an 8 GB drive with 5 GB free and 0 planned gives UsedSpace 3 GB
        /// and UsedSpaceShow. With 6 GB planned, ExceededSpace is 6 + 3 − 8 = 1 GB, which gives
        /// ExceededSpaceShow.
        /// </summary>
        protected virtual void SetDiscInfoStatus()
        {
            // The display-name test catches the please-insert placeholder by its localized text.
            if (CurrentPhysicalDevice == null || CurrentPhysicalDevice.Value == null || CurrentPhysicalDevice.DisplayName == DTLocalization.GetString((int)StringId.PleaseInsert))
            {
                InfoPanelStatus = DiscInfoPanelStatus.NoDisc;

                FreeSpace = 0;
                UsedSpace = 0;

                return;
            }

            var usbDevice = CurrentPhysicalDevice.Value;

            FreeSpace = usbDevice.AvailableFreeSpace;

            // While formatting, the existing contents count as gone.
            if (IsFormatting)
                UsedSpace = 0;
            else
                UsedSpace = usbDevice.TotalSize - FreeSpace;

            //Empty USB or Formatting
            if (usbDevice.AvailableFreeSpace == usbDevice.TotalSize || IsFormatting == true)
            {
                // An empty or to-be-formatted drive with planned data falls through to the
                // exceeded and planned checks below.
                if (PlannedSpace == 0)
                {
                    InfoPanelStatus = DiscInfoPanelStatus.EmptyDiscShow;
                    return;
                }
            }

            //Exceeded size
            if (ExceededSpace > 0)
            {
                InfoPanelStatus = DiscInfoPanelStatus.ExceededSpaceShow;
                return;
            }

            //Planned
            if (PlannedSpace > 0)
            {
                InfoPanelStatus = DiscInfoPanelStatus.PlannedShow;
                return;
            }

            //In use
            if (PlannedSpace == 0 && UsedSpace > 0)
            {
                InfoPanelStatus = DiscInfoPanelStatus.UsedSpaceShow;
                return;
            }
        }

        public Visibility VisibilityFinalized { get { return Visibility.Collapsed; } }
        /// <summary>
        /// Fill elements use Hidden rather than Collapsed, so they keep their layout slot when not
        /// shown.
        /// </summary>
        public Visibility VisibilityNoDeviceFill
        {
            get
            {
                return InfoPanelStatus == DiscInfoPanelStatus.NoDisc ? Visibility.Visible : Visibility.Hidden;
            }
        }
        public Visibility VisibilityCustomDeviceFill { get { return Visibility.Hidden; } }

        public Visibility VisibilityEmptyDeviceFill
        {
            get
            {
                // The empty-drive fill stays visible under the used and planned states, not only
                // for an empty drive.
                return (InfoPanelStatus == DiscInfoPanelStatus.EmptyDiscShow ||
                    InfoPanelStatus == DiscInfoPanelStatus.UsedSpaceShow ||
                    InfoPanelStatus == DiscInfoPanelStatus.PlannedShow) ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility VisibilityUsedSpaceFill
        {
            get
            {
                // During formatting, the used fill is hidden in the planned state, since UsedSpace
                // is then 0.
                return ((InfoPanelStatus == DiscInfoPanelStatus.UsedSpaceShow) ||
                    (InfoPanelStatus == DiscInfoPanelStatus.PlannedShow && IsFormatting == false)) ? Visibility.Visible : Visibility.Hidden;
            }
        }
        public Visibility VisibilityPlannedSpaceFill
        {
            get
            {
                return ((InfoPanelStatus == DiscInfoPanelStatus.PlannedShow)) ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility VisibilityExceededSpaceFill
        {
            get
            {
                return (InfoPanelStatus == DiscInfoPanelStatus.ExceededSpaceShow) ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility VisibilityLegend
        {
            get
            {
                // The legend collapses entirely while the wizard is locked.
                return Wizard.IsWizardUnlocked ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public virtual Visibility VisibilityFreeSpaceLegend { get { return Visibility.Visible; } }
        public virtual Visibility VisibilityUsedSpaceLegend { get { return Visibility.Visible; } }
        public Visibility VisibilityPlannedSpaceLegend { get { return Visibility.Visible; } }
        public Visibility VisibilityExceededSpaceLegend { get { return Visibility.Visible; } }

        public string MediaTypeStr
        {
            get
            {
                if (CurrentPhysicalDevice == null || CurrentPhysicalDevice.Value == null)
                    return null;

                // Falls back to a fixed label when WMI gave no model name.
                if (CurrentPhysicalDevice.Value.FriendlyName != null)
                    return CurrentPhysicalDevice.Value.FriendlyName;

                else return ("USB Unknown");
            }
        }
        public string MediaSizeStr
        {
            get
            {
                if (CurrentPhysicalDevice == null || CurrentPhysicalDevice.Value == null)
                    return null;

                return EngineHelper.GetFileSizeString(MaxSpace);
            }
        }
        public string FileSystemStr
        {
            get
            {
                if (CurrentPhysicalDevice == null || CurrentPhysicalDevice.Value == null)
                    return null;
                return CurrentPhysicalDevice.Value.DriveFormat;
            }
        }

        public virtual string AvailableSpaceStr { get { return EngineHelper.GetFileSizeString(AvailableSpace); } }
        public virtual string PlannedSpaceStr { get { return EngineHelper.GetFileSizeString(PlannedSpace); } }
        /// <summary>
        /// ExceededSpace is negative while the data fits, so the string clamps it to zero.
        /// </summary>
        public virtual string ExceededSpaceStr
        {
            get
            {
                var size = ExceededSpace;
                if (size < 0)
                    size = 0;

                return EngineHelper.GetFileSizeString(size);
            }
        }
        public virtual string UsedSpaceStr { get { return EngineHelper.GetFileSizeString(UsedSpace); } }

        /// <summary>
        /// Space left for new data is the whole drive when formatting, otherwise the current free
        /// space, minus the planned space, clamped at zero. Example: 5 GB free and 2 GB planned
        /// gives 3 GB; with 7 GB planned it gives 0.
        /// </summary>
        public long AvailableSpace
        {
            get
            {
                var space = (IsFormatting ? MaxSpace : FreeSpace) - PlannedSpace;
                if (space <= 0)
                    return 0;

                return space;
            }
        }

        private long _plannedSpace;
        /// <summary>
        /// SetDiscInfoStatus runs before the notifications, so the panel state already matches the
        /// new amount when bindings re-read.
        /// </summary>
        public virtual long PlannedSpace
        {
            get { return _plannedSpace; }
            set
            {
                if (_plannedSpace == value)
                    return;

                _plannedSpace = value;

                SetDiscInfoStatus();

                OnPropertyChanged("PlannedSpace");
                OnPropertyChanged("PlannedSpaceStr");

                OnPropertyChanged("ExceededSpace");
                OnPropertyChanged("ExceededSpaceStr");

                OnPropertyChanged("AvailableSpace");
                OnPropertyChanged("AvailableSpaceStr");

                OnPropertyChanged("NextIsEnabled");

                OnPropertyChanged("DT10YouAreUsingSpaceStr");
            }
        }

        /// <summary>
        /// Positive only when planned plus used data exceeds the drive size.
        /// </summary>
        public virtual long ExceededSpace
        {
            get
            {
                return PlannedSpace + UsedSpace - MaxSpace;
            }
        }

        private long _freeSpace;
        /// <summary>
        /// FreeSpace and UsedSpace are written by SetDiscInfoStatus; their changes notify the
        /// dependent strings, not the panel state.
        /// </summary>
        public long FreeSpace
        {
            get { return _freeSpace; }
            set
            {
                if (_freeSpace == value)
                    return;

                _freeSpace = value;

                OnPropertyChanged("FreeSpace");
                OnPropertyChanged("AvailableSpaceStr");

                OnPropertyChanged("DT10YouAreUsingSpaceStr");
            }
        }

        private long _usedSpace;
        public long UsedSpace
        {
            get { return _usedSpace; }
            set
            {
                if (_usedSpace == value)
                    return;

                _usedSpace = value;

                OnPropertyChanged("UsedSpace");
                OnPropertyChanged("UsedSpaceStr");

                OnPropertyChanged("NextIsEnabled");

                OnPropertyChanged("DT10YouAreUsingSpaceStr");
            }
        }

        public long MaxSpace
        {
            get
            {
                if (CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null)
                    return CurrentPhysicalDevice.Value.TotalSize;

                return 0;
            }
        }

        /// <summary>
        /// Both percentages divide by MaxSpace, and the planned one is cumulative. Example: 3 GB
        /// used and 2 GB planned on an 8 GB drive give 62.5 here and 37.5 for UsedSpacePercentage.
        /// </summary>
        public double PlannedSpacePercentage
        {
            get
            {
                if (CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null)
                    return (PlannedSpace + UsedSpace) / (double)MaxSpace * 100;
                else
                    return 0;
            }
        }

        public double UsedSpacePercentage
        {
            get
            {
                if (CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null)
                    return UsedSpace / (double)MaxSpace * 100;
                else
                    return 0;
            }
        }
        #endregion IDeviceGraphicalInfo implementation

        #region Constructor
        /// <summary>
        /// The language-change handler lets the warning string re-read its localized format.
        /// </summary>
        public USBCollectionDeviceBaseVM(DTWizardBase wizard)
            : base(wizard)
        {
            TranslationManager.Instance.LanguageChanged += (sender, args) =>
            {
                OnPropertyChanged("DT10YouAreUsingSpaceStr");
            };
        }
        #endregion Constructor

        #region BootTypeEnum
        /// <summary>
        /// Replaces the whole list; UEFIOnly drops only the MBR + BIOS entry, leaving two.
        /// </summary>
        protected void CreateBootTypeEnum(bool UEFIOnly = false)
        {
            _bootTypeEnum = new ObservableCollection<ViewModelItem<BootType>>();
            _bootTypeEnum.Add(new ViewModelItem<BootType>("GPT + UEFI", BootType.GPTUEFI));
            if (!UEFIOnly)
                _bootTypeEnum.Add(new ViewModelItem<BootType>("MBR + BIOS", BootType.MBRBIOS));
            _bootTypeEnum.Add(new ViewModelItem<BootType>("MBR + UEFI", BootType.MBRUEFI));
            OnPropertyChanged("BootTypeEnum");
        }

        /// <summary>
        /// Replaces the list with a single combined entry.
        /// </summary>
        protected void CreateBootTypeEnumForWinToGo()
        {
            _bootTypeEnum = new ObservableCollection<ViewModelItem<BootType>>();
            _bootTypeEnum.Add(new ViewModelItem<BootType>("MBR + BIOS + UEFI", BootType.MBRUEFIBIOS));
            OnPropertyChanged("BootTypeEnum");
        }
        #endregion BootTypeEnum

        /// <summary>
        /// Fills the localized warning with two sizes. The first is the planned space when
        /// formatting, otherwise used plus planned; the second is the drive size. Example: 3 GB
        /// used and 2 GB planned on an 8 GB drive give 5 GB and 8 GB.
        /// </summary>
        public string DT10YouAreUsingSpaceStr => string.Format(DTLocalization.GetString((int)StringId.SpaceWarning), EngineHelper.GetFileSizeString(IsFormatting ? PlannedSpace : UsedSpace + PlannedSpace), EngineHelper.GetFileSizeString(MaxSpace));

        /// <summary>
        /// Backing field for InfoPanelStatus; it starts at the enum's default value.
        /// </summary>
        private DiscInfoPanelStatus _discInfoPanelStatus;
        private static string saved_DriveLabel;
    }
}
