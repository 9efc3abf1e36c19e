/*
 * Lists USB and removable drives found through WMI as selectable items, keeps the chosen one, and
 * adjusts the file-system choice to its size. A refresh runs on a background task. It first shows
 * a searching placeholder on the UI dispatcher, then queries disk drives, their partitions and
 * their logical disks. Back on the dispatcher, it builds one item per volume sorted by drive
 * letter and restores the previous selection by serial number. Showing the page subscribes to disk
 * add/remove events and starts a refresh; hiding it unsubscribes. Selecting a device runs
 * CheckFormatCondition, which may switch FAT32 to NTFS.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.Enums;
using DotNetCommon.Interfaces;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows.Input;
using System.Xml.Serialization;

namespace DotNetCommon.ViewModel.Wizards.Pages.Base
{
    public class USBDeviceBaseVM : DTWizardPageBaseVM
    {
        /// <summary>
        /// Set true at the start of each refresh and false if the WMI query throws; the derived
        /// page picks its no-device message from it.
        /// </summary>
        private bool _isWmiAvailiable = false;
        public bool IsWmiAvailiable
        {
            get
            {
                return _isWmiAvailiable;
            }
            set
            {
                if (_isWmiAvailiable == value)
                    return;

                _isWmiAvailiable = value;
                OnPropertyChanged("IsWmiAvailiable");
            }
        }

        #region RefreshDevicesCommand
        private RelayCommand _refreshDevices;
        public ICommand RefreshDevicesCommand
        {
            get
            {
                // Created on first use; it is always executable and starts Refresh.
                return _refreshDevices ?? (_refreshDevices = new RelayCommand(Refresh, RefreshDevicesCanExecute));
            }
        }

        bool RefreshDevicesCanExecute()
        {
            return true;
        }
        #endregion RefreshDevicesCommand

        #region Device Combo
        private ObservableCollection<ViewModelItem<UsbInfo>> _physicalDevices;
        public ObservableCollection<ViewModelItem<UsbInfo>> PhysicalDevices
        {
            get
            {
                return _physicalDevices;
            }
            set
            {
                if (_physicalDevices == value)
                    return;

                _physicalDevices = value;
                OnPropertyChanged("PhysicalDevices");
            }
        }

        protected ViewModelItem<UsbInfo> _currentPhysicalDevice;
        /// <summary>
        /// Equal values are ignored before CheckFormatCondition and the notifications run.
        /// </summary>
        public virtual ViewModelItem<UsbInfo> CurrentPhysicalDevice
        {
            get
            {
                return _currentPhysicalDevice;
            }
            set
            {
                if (_currentPhysicalDevice == value)
                    return;

                _currentPhysicalDevice = value;

                CheckFormatCondition();
                OnPropertyChanged("CurrentPhysicalDevice");
                OnPropertyChanged("NextIsEnabled");
            }
        }
        #endregion Device Combo

        #region File System Initialization
        /// <summary>
        /// For drives above 34,340,000,000 bytes, a FAT32 selection is switched to NTFS. For
        /// smaller drives, or with no device (the null-conditional comparison is then false), FAT32
        /// is put back into FSAvailable if absent.
        /// </summary>
        public virtual void CheckFormatCondition()
        {
            if (CurrentPhysicalDevice?.Value?.TotalSize > 34340000000L)
            {
                if (FileSystem == HDDFS.FAT32)
                    FileSystem = HDDFS.NTFS;
            }
            else
            {
                if (FSAvailable.IndexOf(HDDFS.FAT32) == -1)
                    FSAvailable.Add(HDDFS.FAT32);
            }
        }
        #endregion File System Initialization

        #region File System Selection
        private ObservableCollection<HDDFS> _fsAvailable;
        /// <summary>
        /// Starts with every HDDFS value.
        /// </summary>
        public ObservableCollection<HDDFS> FSAvailable
        {
            get
            {
                return _fsAvailable ?? (_fsAvailable = new ObservableCollection<HDDFS>(Enum.GetValues(typeof(HDDFS)).Cast<HDDFS>()));
            }
        }

        private HDDFS _fileSystem;
        public HDDFS FileSystem
        {
            get
            {
                return _fileSystem;
            }
            set
            {
                if (_fileSystem == value)
                    return;

                _fileSystem = value;
                OnPropertyChanged("FileSystem");
                OnPropertyChanged("NextIsEnabled");
            }
        }
        #endregion File System Selection

        #region Constructor
        public USBDeviceBaseVM(DTWizardBase wizard)
            : base(wizard)
        {
        }
        #endregion Constructor

        #region Refresh
        /// <summary>
        /// The refresh runs on a thread-pool task whose result is not observed, so UI updates
        /// inside it go through the main dispatcher.
        /// </summary>
        public override void Refresh()
        {
            var task = System.Threading.Tasks.Task<bool>.Factory.StartNew(() =>
            {
                RefreshUSBDevices();
                return true;
            });
        }

        /// <summary>
        /// Handles disk add/remove events, refreshing on the raising thread and only while this
        /// page is the current one.
        /// </summary>
        private void OnDiskRefresh()
        {
            if (Wizard.CurrentPage.Model == this)
                RefreshUSBDevices();
        }

        private void RefreshUSBDevices()
        {
            Tracer.TraceWrite("Refreshing USB devices");

            // Captured before the placeholder replaces the selection, so the same device can be
            // reselected afterwards.
            string previouslySelectedDeviceId = null;
            if (CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null)
                previouslySelectedDeviceId = CurrentPhysicalDevice.Value.Id;

            // No refresh happens while the wizard is neither unlocked nor fully unlocked, and the
            // existing list is left as is.
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
                return;

            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                // The searching placeholder also moves the selection to a null-valued item.
                PhysicalDevices = new ObservableCollection<ViewModelItem<UsbInfo>>();
                PhysicalDevices.Add(new ViewModelItem<UsbInfo>((int)StringId.Searching, null));
                CurrentPhysicalDevice = PhysicalDevices.ElementAt(0);
            });

            ObservableCollection<ViewModelItem<UsbInfo>> TempUsbDevices = new ObservableCollection<ViewModelItem<UsbInfo>>();
            IsWmiAvailiable = true;
            List<UsbInfo> usbDevices = new List<UsbInfo>();

            try
            {
                // Matches disk drives on a USB interface or reported as removable or external
                // media.
                var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE InterfaceType='USB' OR MediaType='Removable Media' OR MediaType='External hard disk media'");
                foreach (ManagementObject mo in searcher.Get())
                {
                    string mediaType = (string)mo["MediaType"]; //"Removable Media", etc
                    string deviceId = (string)mo["DeviceID"]; // "\\.\PHYSICALDRIVE0, etc
                    string serialId = (string)mo["SerialNumber"]; // Serial number
                    string friendlyName = (string)mo["Model"];
                    // Cuts a "USB Device" phrase and everything after it from the model name, then
                    // trims trailing spaces.
                    int vendorCutIndex = friendlyName.LastIndexOf("USB Device", StringComparison.InvariantCultureIgnoreCase);
                    if (vendorCutIndex != -1)
                        friendlyName = friendlyName.Remove(vendorCutIndex).TrimEnd();

                    // Drives with this exact model name are left out of the list.
                    if (friendlyName == "JalraLia Virtual SCSI Disk Device")
                        continue;

                    // Shared across all partitions of one drive, so once a volume reports
                    // read-only, later volumes of the same drive are marked too.
                    bool isDiskReadOnly = false;

                    foreach (ManagementObject partition in mo.GetRelated("Win32_DiskPartition"))
                    {
                        bool isGpt = false;
                        string partitionDescription = (string)partition["Description"];
                        string partitionType = (string)partition["Type"];

                        // A partition type beginning with GPT marks its volumes as GPT.
                        if (partitionType.StartsWith("GPT"))
                            isGpt = true;


                        foreach (ManagementObject disk in partition.GetRelated("Win32_LogicalDisk"))
                        {
                            // An Access value of 1 counts as read-only here.
                            isDiskReadOnly |= ((ushort)disk["Access"] == 1);

                            // One entry per logical volume; volumes of the same drive share the
                            // serial number as Id.
                            UsbInfo usbInfo = new UsbInfo(new DriveInfo((string)disk["Name"]));

                            usbInfo.Id = serialId;
                            usbInfo.DeviceName = deviceId;
                            usbInfo.FriendlyName = friendlyName;
                            usbInfo.GPT = isGpt;
                            usbInfo.IsReadOnly = isDiskReadOnly;

                            usbDevices.Add(usbInfo);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failure at any point drops every device already gathered, because the
                // dispatcher step below uses the list only while WMI is flagged available.
                Tracer.TraceWrite("Catched an exception when trying to query devices via WMI");
                IsWmiAvailiable = false;
            }

            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                if (IsWmiAvailiable)
                {
                    foreach (var dev in usbDevices)
                    {
                        // Ready volumes show their label, drive letter, free space and total size.
                        if (dev.IsReady)
                            TempUsbDevices.Add(new ViewModelItem<UsbInfo>(dev.VolumeLabel + " (" + dev.RootDirectory.ToString().Replace("\\", string.Empty) + ") " + EngineHelper.GetFileSizeString(dev.AvailableFreeSpace) + " free of " + EngineHelper.GetFileSizeString(dev.TotalSize), dev));
                        else
                        {
                            // Not-ready volumes get their size from the helper, keyed by the first
                            // character of the root path, and both free-space fields are filled
                            // from TotalSize.
                            dev.NotReadyTotalSize = UnformattedDiskHelper.GetUnformattedDeviceTotalSize(dev.RootDirectory.ToString()[0]);
                            dev.NotReadyAvailableFreeSpace = dev.TotalSize;
                            dev.NotReadyTotalFreeSpace = dev.TotalSize;

                            TempUsbDevices.Add(new ViewModelItem<UsbInfo>(dev.VolumeLabel + " (" + dev.RootDirectory.ToString().Replace("\\", string.Empty) + ") " + EngineHelper.GetFileSizeString(dev.AvailableFreeSpace) + " free of " + EngineHelper.GetFileSizeString(dev.TotalSize), dev));
                        }
                    }
                }

                // TempUsbDevices is assigned first, so the placeholder added to it in the empty
                // case appears in the bound list.
                PhysicalDevices = TempUsbDevices;

                if (PhysicalDevices.Count == 0)
                {
                    // A null-valued please-insert item stands in for an empty list, and the
                    // derived page rejects it on Next.
                    TempUsbDevices.Add(new ViewModelItem<UsbInfo>((int)StringId.PleaseInsert, null));
                    //Selecting the first element
                    CurrentPhysicalDevice = PhysicalDevices.ElementAt(0);
                }
                else
                {
                    // Sorting
                    PhysicalDevices = new ObservableCollection<ViewModelItem<UsbInfo>>(TempUsbDevices.OrderBy(device => device.Value.Letter));

                    // The match is by serial number, so when a drive has several volumes the first
                    // in letter order wins; without a match the first item is chosen.
                    if (previouslySelectedDeviceId != null)
                    {
                        var previouslySelectedDevice = PhysicalDevices.FirstOrDefault(usbDev => usbDev.Value.Id == previouslySelectedDeviceId);
                        if (previouslySelectedDevice != null)
                        {
                            CurrentPhysicalDevice = previouslySelectedDevice;
                            return;
                        }
                    }

                    // Selecting the first element
                    CurrentPhysicalDevice = PhysicalDevices.ElementAt(0);
                }
            });
        }
        #endregion Refresh

        #region MoveBack Actions
        /// <summary>
        /// Prevents subscribing twice when the page is shown again without being hidden.
        /// </summary>
        private bool _subscribed = false;

        /// <summary>
        /// Only the first show since the last hide subscribes and refreshes.
        /// </summary>
        public override void OnShowPage()
        {
            if (_subscribed == false)
            {
                _subscribed = true;
                EventAggregator.OnDiskAddedRemoved += OnDiskRefresh;
                Refresh();
            }

            base.OnShowPage();
        }

        /// <summary>
        /// Unsubscribing stops event-driven refreshes while another page is current, and the next
        /// show refreshes again.
        /// </summary>
        public override void OnHidePage()
        {
            _subscribed = false;
            EventAggregator.OnDiskAddedRemoved -= OnDiskRefresh;
            base.OnHidePage();
        }
        #endregion MoveBack Actions
    }
}
