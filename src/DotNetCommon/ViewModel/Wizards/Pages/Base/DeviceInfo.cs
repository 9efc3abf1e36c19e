/*
 * Backs a wizard page for choosing a target drive, its burn speed, file system and burn options.
 * It lists physical drives from the engine's device manager, reads media details for the selected
 * drive, and exposes them as bindable properties. A refresh first shows a single placeholder entry
 * and starts a one-second DispatcherTimer. Its tick rebuilds the list through
 * CreateDeviceCollection, reloads media data through GetDeviceInfo, stops the timer and raises
 * OnPhysicalDevicesRefreshed. Engine device-change notifications are marshalled onto the
 * dispatcher to update the selected drive in place. Image-creation wizards use a chosen target
 * disc type with fixed capacity instead of a drive, and Finalize, DeleteFiles and Verify persist
 * through static saved fields and wizard profile preferences.
 */
using DotNetCommon.App;
using DotNetCommon.Enums;
using DotNetCommon.Interfaces;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards.Base;
using System;
using System.Linq;
using Microsoft.Win32;
using EngineLib;
using JalraLia.NET.Common.Localization;
using System.Windows;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using JalraLia.NET.Common.Utils.Clases;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;

namespace DotNetCommon.ViewModel.Wizards.Pages.Base
{
    /// <summary>
    /// Adds drive selection and speed selection to the capacity display inherited from
    /// DeviceGraphicalInfo. m_bOnlyWritable is true by default and is cleared for GrabImage and
    /// CopyDisc. It decides whether drives without the write bit are listed and which speed list
    /// mode GetDeviceInfo asks for.
    /// </summary>
    public class DeviceInfo : DeviceGraphicalInfo, IPhysicalDeviceSelectionModel, IBurnSpeedSelectionModel
    {
        #region Private fields
        /// <summary>
        /// Set by GetDeviceInfo from the media's writable flag. IsSpeedEnabled returns it directly
        /// when only writable drives are listed.
        /// </summary>
        protected bool selectedDeviceIsWritable;
        /// <summary>
        /// Acts as a one-shot delay. RefreshDevices starts it and OnDeviceRefresh stops it after
        /// its work, so each refresh rebuilds the list once a second later.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Set when a refresh starts with a real drive selected. It makes CreateDeviceCollection
        /// ask the engine to re-scan. GetDeviceInfo clears it once the same drive has been
        /// re-queried.
        /// </summary>
        protected bool bForceRefresh = false;
        /// <summary>
        /// The drive selected before the latest refresh. IsUsbMode falls back to it while the
        /// placeholder is selected, and GetDeviceInfo compares device ids with it.
        /// </summary>
        protected IPhysicalDevice prevDevice = null;
        /// <summary>
        /// File-system presence flags of the selected media. GetDeviceInfo fills it and
        /// CreateFileSystemCollection reads it.
        /// </summary>
        public TDiskFileSystem CurrentDiscFS;
        private ObservableCollection<ViewModelItem<DiscType>> _availableTargetDiscTypes;
        /// <summary>
        /// Backing list for PhysicalDevices. CreateDeviceCollection can replace it with a new
        /// sorted instance, so code should read the property rather than keep a reference to an old
        /// instance.
        /// </summary>
        protected ObservableCollection<ViewModelItemIPhysicalDevice> physicalDevicesCollection;
        protected ViewModelItemIPhysicalDevice currentPhysicalDevice;
        protected ObservableCollection<ViewModelItem<TSpeed>> speedsCollection;
        /// <summary>
        /// When true, ATAPI drives are listed by CreateDeviceCollection even if their write mask
        /// lacks the write bit.
        /// </summary>
        protected bool IsSelectOnlyATAPIPhysicalDevices;
        protected ObservableCollection<ViewModelItem<DiskFileSystemType>> filesystemsCollection;
        protected ViewModelItem<DiskFileSystemType> currentFileSystem;
        #endregion

        #region CurrentDiscType
        protected string _currentDiscType;
        public string CurrentDiscType
        {
            get { return _currentDiscType; }
            // An equal string returns early. Otherwise the OnCurrentDiscTypeChanged hook runs
            // before bindings are notified and the capacity display is redrawn, so overrides act
            // on the new value before the redraw.
            set
            {
                if (_currentDiscType == value)
                    return;

                _currentDiscType = value;
                OnCurrentDiscTypeChanged();
                OnPropertyChanged("CurrentDiscType");
                RefreshDeviceGraphicalInfo();
            }
        }
        #endregion

        #region IsUsbMode
        public bool IsUsbMode
        {
            get
            {
                // While the selection is empty or is the placeholder with a null Value, the answer
                // comes from prevDevice, so USB mode holds through a refresh.
                if (CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null)
                    return CurrentPhysicalDevice.Value is UsbInfo ? true : false;

                else if (prevDevice != null)
                    return prevDevice is UsbInfo ? true : false;

                return false;
            }
        }
        #endregion

        #region ImageTargetDiscType
        private ViewModelItem<DiscType> _imageTargetDiscType;
        /// <summary>
        /// These three are static, so the saved option values are shared by every instance of the
        /// page. SaveFieldStates writes them and LoadFieldStates reads them back.
        /// </summary>
        private static bool saved_Finalize;
        private static bool saved_DeleteFiles;
        private static bool saved_Verify;

        #region AvailableTargetDiscTypes
        public ObservableCollection<ViewModelItem<DiscType>> AvailableTargetDiscTypes
        {
            get
            {
                // The list is built lazily on first read, and only while the field is still null.
                if (_availableTargetDiscTypes == null)
                    CreateAvailableTargetDiscTypes();

                return _availableTargetDiscTypes;
            }
        }

        /// <summary>
        /// Appends five target types without clearing the list, notifies bindings, then selects the
        /// first entry. Selecting DVD through the property runs the setter's switch, which sets
        /// FreeSpace, CurrentDiscType and CurrentDiskType.
        /// </summary>
        private void CreateAvailableTargetDiscTypes()
        {
            if (_availableTargetDiscTypes == null)
                _availableTargetDiscTypes = new ObservableCollection<ViewModelItem<DiscType>>();

            _availableTargetDiscTypes.Add(new ViewModelItem<DiscType>("4.38 GB", DiscType.DVD));
            _availableTargetDiscTypes.Add(new ViewModelItem<DiscType>("700 MB", DiscType.CD));
            _availableTargetDiscTypes.Add(new ViewModelItem<DiscType>("7.96 GB", DiscType.DVD_DL));
            _availableTargetDiscTypes.Add(new ViewModelItem<DiscType>("23.3 GB", DiscType.BD));
            // The custom entry's label comes from localization. Its capacity is CUSTOM_IN_BYTES.
            _availableTargetDiscTypes.Add(new ViewModelItem<DiscType>(DTLocalization.GetString(10520), DiscType.CUSTOM));

            OnPropertyChanged("AvailableTargetDiscTypes");

            // The assignment goes through the property, not the field, so capacity and disc type
            // follow the selection.
            ImageTargetDiscType = _availableTargetDiscTypes.ElementAt(0);
        }
        #endregion

        /// <summary>
        /// Maps the chosen target type to a fixed capacity and disc type. For example, the CD entry
        /// sets FreeSpace to CD_700_MB_IN_BYTES, CurrentDiscType to "CD" and CurrentDiskType to
        /// dtCDR. The value must be non-null because its Value is read.
        /// </summary>
        public ViewModelItem<DiscType> ImageTargetDiscType
        {
            get { return _imageTargetDiscType; }
            set
            {
                if (_imageTargetDiscType == value)
                    return;

                _imageTargetDiscType = value;
                OnPropertyChanged("ImageTargetDiscType");

                switch (_imageTargetDiscType.Value)
                {
                    case DiscType.CD:
                        FreeSpace = CD_700_MB_IN_BYTES;
                        CurrentDiscType = "CD";
                        CurrentDiskType = DiskType.dtCDR;
                        break;
                    case DiscType.DVD:
                        FreeSpace = DVD_4448_MB_IN_BYTES;
                        CurrentDiscType = "DVD";
                        CurrentDiskType = DiskType.dtDVDROM;
                        break;
                    case DiscType.DVD_DL:
                        FreeSpace = DVD_DL_8140_MB_IN_BYTES;
                        CurrentDiscType = "DVD DL";
                        CurrentDiskType = DiskType.dtDVDR_DL;
                        break;
                    case DiscType.BD:
                        FreeSpace = BD_25000_MB_IN_BYTES;
                        CurrentDiscType = "BD";
                        CurrentDiskType = DiskType.dtBDROM;
                        break;
                    // Custom clears the disc type text and sets the BD disk type. MediaTypeStr and
                    // MediaSizeStr then return null through IsCustomSize.
                    case DiscType.CUSTOM:
                        FreeSpace = CUSTOM_IN_BYTES;
                        CurrentDiscType = "";
                        CurrentDiskType = DiskType.dtBDROM;
                        break;
                    // An unlisted type sets zero capacity and leaves the disc type text and disk
                    // type as they were.
                    default:
                        FreeSpace = 0;
                        break;
                }

                // The display is redrawn after all three values are set, because the
                // CurrentDiscType setter redrew before FreeSpace and CurrentDiskType were final.
                RefreshDeviceGraphicalInfo();
                SetDiscInfoPanelStatus();
            }
        }

        /// <summary>
        /// Feeds the base class's custom-size handling. It is false until a target type has been
        /// chosen.
        /// </summary>
        protected override bool IsCustomSize()
        {
            if (ImageTargetDiscType == null)
                return false;

            return ImageTargetDiscType.Value == DiscType.CUSTOM;
        }
        #endregion

        #region CurrentPhysicalDevice

        #region IsCurrentDeviceDTWritable
        /// <summary>
        /// True only when the selected drive's vendor and model strings both contain the markers
        /// tested here. FilterDTWritableDevices removes drives that pass the same test.
        /// </summary>
        public bool IsCurrentDeviceDTWritable
        {
            get
            {
                Boolean isDTVirtualDevice = false;
                if ((CurrentPhysicalDevice != null) && (CurrentPhysicalDevice.Value != null))
                {
                    if (CurrentPhysicalDevice.Value.GetVendor().Contains("JalraLia")
                        && CurrentPhysicalDevice.Value.GetModel().Contains("VirtualWritable"))
                    {
                        isDTVirtualDevice = true;
                    }
                }
                return isDTVirtualDevice;
            }
        }
        #endregion
        #endregion

        public delegate void CurrentPhysicalDeviceSelectionChangedHandler();
        public event CurrentPhysicalDeviceSelectionChangedHandler OnCurrentPhysicalDeviceSelectionChanged;
        /// <summary>
        /// Raised from the CurrentPhysicalDevice setter on each change of selection, after
        /// GetDeviceInfo has run.
        /// </summary>
        private void FireCurrentPhysicalDeviceSelectionChanged()
        {
            if (OnCurrentPhysicalDeviceSelectionChanged != null)
                OnCurrentPhysicalDeviceSelectionChanged();
        }

        public delegate void CurrentPhysicalDeviceChangedHandler();
        public event CurrentPhysicalDeviceChangedHandler OnCurrentPhysicalDeviceChanged;
        /// <summary>
        /// Raised from OnDeviceChanged when the selected drive is re-read while this page is shown.
        /// </summary>
        private void FireCurrentPhysicalDeviceChanged()
        {
            if (OnCurrentPhysicalDeviceChanged != null)
                OnCurrentPhysicalDeviceChanged();
        }

        public delegate void PhysicalDevicesRefreshedHandler();
        public event PhysicalDevicesRefreshedHandler OnPhysicalDevicesRefreshed;
        /// <summary>
        /// Raised at the end of OnDeviceRefresh and after OnDeviceChanged updates the list. The
        /// constructor subscribes so that NextIsEnabled is re-evaluated.
        /// </summary>
        public void FirePhysicalDevicesRefreshed()
        {
            if (OnPhysicalDevicesRefreshed != null)
                OnPhysicalDevicesRefreshed();
        }

        #region IsRefreshing
        private bool _isRefreshing;
        /// <summary>
        /// Stays true from RefreshDevices until the timer's OnDeviceRefresh finishes. Changes also
        /// notify NextIsEnabled so that navigation bindings re-query while the list is rebuilt.
        /// </summary>
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                if (_isRefreshing == value)
                    return;

                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
                OnPropertyChanged("NextIsEnabled");
            }
        }
        #endregion

        #region RefreshDevicesCommand
        private RelayCommand _refreshDevices;
        public ICommand RefreshDevicesCommand
        {
            get
            {
                // The command is created on first read and can always execute.
                return _refreshDevices ?? (_refreshDevices = new RelayCommand(RefreshDevices, RefreshDevicesCanExecute));
            }
        }

        /// <summary>
        /// A null or empty letter keeps the earlier request. CreateDeviceCollection uses only its
        /// first character on the next run and then clears it.
        /// </summary>
        public void SetInitialDeviceLetter(string letter)
        {
            if (string.IsNullOrEmpty(letter))
                return;

            _initialLetter = letter;
        }

        /// <summary>
        /// Starts a two-step refresh. It remembers the selected drive, forces an engine re-scan,
        /// and shows one placeholder entry at once. The real rebuild is left to the timer tick a
        /// second later.
        /// </summary>
        public void RefreshDevices()
        {
            IsRefreshing = true;

            if (CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null)
            {
                prevDevice = CurrentPhysicalDevice.Value;
                bForceRefresh = true;
            }

            if (physicalDevicesCollection == null)
                physicalDevicesCollection = new ObservableCollection<ViewModelItemIPhysicalDevice>();

            physicalDevicesCollection.Clear();
            // The placeholder has a null Value, so selecting it does not call GetDeviceInfo. The
            // setter still resets NeedErase and raises the selection event.
            physicalDevicesCollection.Add(new ViewModelItemIPhysicalDevice(4210, null));
            CurrentPhysicalDevice = physicalDevicesCollection.ElementAt(0);

            OnPropertyChanged("PhysicalDevices");
            OnPropertyChanged("VisibilityNeedErase");

            timer.Start();
        }

        private bool RefreshDevicesCanExecute()
        {
            return true;
        }

        #endregion

        #region PhysicalDevices
        public ObservableCollection<ViewModelItemIPhysicalDevice> PhysicalDevices
        {
            get
            {
                // Image-creation and image-editing wizards never build the list here, so for them
                // it stays null unless RefreshDevices creates it. Other wizards build it lazily on
                // first read.
                if (Wizard.WizardType != ProjectType.CreateDataImage &&
                    Wizard.WizardType != ProjectType.CreateAudioImage &&
                    Wizard.WizardType != ProjectType.EditDataImage &&
                    Wizard.WizardType != ProjectType.EditAudioImage &&
                    physicalDevicesCollection == null)
                    CreateDeviceCollection();

                return physicalDevicesCollection;
            }
        }

        public int PhysicalDevicesCount
        {
            get
            {
                // A null list counts as zero drives.
                if (PhysicalDevices == null)
                    return 0;

                return PhysicalDevices.Count;
            }
        }

        public bool IsPhysicalDevicesNotFound
        {
            // Also true when the only entry's display name equals the string for id 8324, the same
            // id GetDeviceInfo uses for the entry it adds when nothing real is selected.
            get { return PhysicalDevicesCount == 0 || (PhysicalDevicesCount == 1 && PhysicalDevices[0].DisplayName == DTLocalization.GetString(8324)); }
        }

        #region CurrentPhysicalDevice
        /// <summary>
        /// The same reference returns early. A real drive loads its media data and speeds through
        /// GetDeviceInfo, which also stores its index in BaseApp.CurrentDevice. Each change resets
        /// NeedErase and raises the selection event before the property notification.
        /// </summary>
        public virtual ViewModelItemIPhysicalDevice CurrentPhysicalDevice
        {
            get { return currentPhysicalDevice; }
            set
            {
                if (currentPhysicalDevice == value)
                    return;

                currentPhysicalDevice = value;

                if (value != null && value.Value != null)
                {
                    GetDeviceInfo();
                }

                NeedErase = false;
                FireCurrentPhysicalDeviceSelectionChanged();

                OnPropertyChanged("CurrentPhysicalDevice");
            }
        }

        public bool CurrentPhysicalDeviceNotNull
        {
            get
            {
                return (CurrentPhysicalDevice != null) && (CurrentPhysicalDevice.Value != null);
            }
        }

        public string CurrentPhysicalDeviceID
        {
            // Returns null when no drive or only the placeholder is selected.
            get { return CurrentPhysicalDevice?.Value?.GetDeviceId(); }
        }

        public bool CurrentPhysicalIsATAPIDevice
        {
            // False when nothing real is selected, because the null-propagated result does not
            // equal 1.
            get { return CurrentPhysicalDevice?.Value?.IsPhysicalATAPIDevice() == 1; }
        }
        #endregion

        /// <summary>
        /// Removes drives that match the same vendor and model test as IsCurrentDeviceDTWritable.
        /// After a removal, i steps back so the item that shifts into slot i is checked too. For
        /// example, with matches at indices 1 and 2, removing index 1 moves the second match to 1,
        /// and i-- revisits it.
        /// </summary>
        protected void FilterDTWritableDevices()
        {
            for(int i = 0; i < PhysicalDevices.Count; i ++)
            {
                if((PhysicalDevices[i] != null) && (PhysicalDevices[i].Value != null))
                {
                    if ((PhysicalDevices[i].Value.GetVendor().Contains("JalraLia"))
                        && (PhysicalDevices[i].Value.GetModel().Contains("VirtualWritable")))
                    {
                        PhysicalDevices.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        protected void FilterAttachedDevices()
        {
            // For each device the service's device manager reports, removes any listed drive whose
            // device id equals that device's bsAttachedId. If nothing is selected afterwards, the
            // first remaining drive (or null) is picked.
            for (int i = 0; i < BaseDSServiceApp.deviceManager.DevicesCount; i ++)
            {
                string attachedId = BaseDSServiceApp.deviceManager.GetDevice(i).bsAttachedId;
                PhysicalDevices.Remove(d => d.Value != null && d.Value.GetDeviceId() == attachedId);
            }
            if (CurrentPhysicalDevice == null)
            {
                CurrentPhysicalDevice = PhysicalDevices.FirstOrDefault();
            }
        }
        #endregion

        #region CurrentSpeed
        /// <summary>
        /// Also notifies NextIsEnabled, because page navigation depends on a speed being chosen.
        /// </summary>
        public ViewModelItem<TSpeed> CurrentSpeed
        {
            get { return currentSpeed; }
            set
            {
                if (currentSpeed == value)
                    return;

                currentSpeed = value;
                OnPropertyChanged("CurrentSpeed");
                OnPropertyChanged("NextIsEnabled");
            }
        }
        /// <summary>
        /// GetDeviceInfo sets this field to null directly, without notification, before refilling
        /// the list and setting the property.
        /// </summary>
        protected ViewModelItem<TSpeed> currentSpeed;

        /// <summary>
        /// Replaced only in the constructor. GetDeviceInfo clears and refills the same instance.
        /// </summary>
        public ObservableCollection<ViewModelItem<TSpeed>> SpeedsCollection
        {
            get { return speedsCollection; }
            set
            {
                if (speedsCollection == value)
                    return;

                speedsCollection = value;
                OnPropertyChanged("SpeedsCollection");
            }
        }
        #endregion

        #region IsSpeedEnabled
        /// <summary>
        /// When only writable drives are listed, follows the media's writable flag. Otherwise
        /// speeds are enabled unless the drive reports no media or an unknown type. GetDeviceInfo
        /// raises its change notification.
        /// </summary>
        public virtual bool IsSpeedEnabled
        {
            get
            {
                if (m_bOnlyWritable)
                {
                    return selectedDeviceIsWritable;
                }
                else
                {
                    if (CurrentDiskType == DiskType.dtNO_MEDIA || CurrentDiskType == DiskType.dtUNKNOWN)
                    {
                        return false;
                    }
                    return true;
                }
            }
        }

        #endregion

        #region Constructors

        #region DeviceInfo(DTWizardBase wizard, bool isBurnMode = true)
        /// <summary>
        /// GrabImage and CopyDisc clear m_bOnlyWritable, so those wizards list every drive and
        /// GetDeviceInfo requests speed mode 1.
        /// </summary>
        public DeviceInfo(DTWizardBase wizard, bool isBurnMode = true)
            : base(wizard, isBurnMode, false)
        {
            // Created first because GetDeviceInfo clears this list and may run later during
            // construction.
            SpeedsCollection = new ObservableCollection<ViewModelItem<TSpeed>>();

            switch (Wizard.WizardType)
            {
                case ProjectType.GrabImage:
                    m_bOnlyWritable = false;
                    break;
                case ProjectType.CopyDisc:
                    m_bOnlyWritable = false;
                    break;
            }

            if (Wizard.WizardType == ProjectType.CreateDataImage)
            {
                // Reading AvailableTargetDiscTypes builds the list and already selects its DVD
                // entry. This lookup finds that same item, so the setter returns early.
                ImageTargetDiscType = this.AvailableTargetDiscTypes.FirstOrDefault(itdt => itdt.Value == DiscType.DVD);
            }
            timer = new DispatcherTimer();
            // A one-second interval sets how long a refresh shows the placeholder before the list
            // is rebuilt.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += OnTimer;

            // Only burn-mode pages and GrabImage subscribe to engine device-change notifications.
            if (isBurnMode || Wizard.WizardType == ProjectType.GrabImage)
            {
                BaseApp.deviceChangedEvent += OnDeviceChanged;
            }

            // Every completed refresh re-evaluates NextIsEnabled, since the list of drives affects
            // navigation.
            OnPhysicalDevicesRefreshed += () =>
            {
                this.OnPropertyChanged("NextIsEnabled");
            };
        }
        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Defaults all three burn options to off after the base defaults.
        /// </summary>
        public override void SetInitialValues()
        {
            base.SetInitialValues();

            Finalize = false;
            DeleteFiles = false;
            Verify = false;
        }
        /// <summary>
        /// Writes the options to the static saved fields, so another instance of this page can
        /// restore them through LoadFieldStates.
        /// </summary>
        public override void SaveFieldStates()
        {
            base.SaveFieldStates();
            saved_Finalize = Finalize;
            saved_DeleteFiles = DeleteFiles;
            saved_Verify = Verify;
        }

        protected override void LoadFieldStates()
        {
            base.LoadFieldStates();
            Finalize = saved_Finalize;
            DeleteFiles = saved_DeleteFiles;
            Verify = saved_Verify;
        }

        /// <summary>
        /// Stores the three options as a DeviceInfoPreferences entry in the wizard's preferences,
        /// after the base class saves its own.
        /// </summary>
        public override void SaveToProfile()
        {
            base.SaveToProfile();

            var preferences = new DeviceInfoPreferences()
            {
                Finalize = this.Finalize,
                DeleteFiles = this.DeleteFiles,
                Verify = this.Verify
            };

            this.Wizard.Preferences.AddPreferences(preferences);
        }

        /// <summary>
        /// If the profile has no DeviceInfoPreferences entry, the page falls back to
        /// SetInitialValues and turns all three options off.
        /// </summary>
        public override void LoadFromProfile(bool resetData)
        {
            base.LoadFromProfile(resetData);

            var preferences = this.Wizard.Preferences.GetPreferences(typeof(DeviceInfoPreferences)) as DeviceInfoPreferences;

            if (preferences == null)
            {
                this.SetInitialValues();
                return;
            }

            Finalize = preferences.Finalize;
            DeleteFiles = preferences.DeleteFiles;
            Verify = preferences.Verify;
        }

        #region CanMoveToNextPage
        /// <summary>
        /// A wizard that is neither unlocked nor fully unlocked always passes. Otherwise a missing
        /// or placeholder drive blocks burn-mode wizards, except the image-creation and
        /// advanced-mount types that need no drive. Every other case defers to the base check.
        /// </summary>
        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
                return true;

            if ((CurrentPhysicalDevice == null) || (CurrentPhysicalDevice.Value == null))
            {
                if (IsBurnMode && Wizard.WizardType != ProjectType.CreateDataImage && Wizard.WizardType != ProjectType.CreateAudioImage
                    && Wizard.WizardType != ProjectType.AdvancedMountVhd && Wizard.WizardType != ProjectType.AdvancedMountEmuType)
                    return false;
            }

            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }
        #endregion

        #region OnShowPage()
        /// <summary>
        /// Burn-mode pages re-scan drives each time they are shown.
        /// </summary>
        public override void OnShowPage()
        {
            base.OnShowPage();

            if (IsBurnMode)
                RefreshDevices();
        }
        #endregion

        #region OnDeviceChanged()
        public void OnDeviceChanged(string deviceId, bool isVirtual, IntPtr context)
        {
            Tracer.TraceWrite("OnDeviceChanged: " + Wizard.WizardType.ToString());

            // Device changes are ignored while the wizard is busy or is on its last page. The
            // work is marshalled to the UI dispatcher because the event arrives from the engine.
            if (!Wizard.IsBusy && Wizard.CurrentPage != Wizard.LastPage)
            {
                CurrDispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)(delegate
                {
                    // With nothing real selected, the whole list is rebuilt through the timed
                    // refresh instead.
                    if (CurrentPhysicalDevice == null || CurrentPhysicalDevice.Value == null)
                    {
                        RefreshDevices();
                        return;
                    }
                    else
                    {
                        try
                        {
                            // Matches the selected drive in a fresh engine list by GetDeviceId. It
                            // acts only when the notification's deviceId equals the selected
                            // drive's GetId.
                            IPhysicalDeviceCollection devs = EngineHelper.DaemonEngine.GetDeviceManager().GetPhysicalDevices();
                            for (int i = 0; i < devs.GetCount(); i++)
                            {
                                if (devs.GetItem(i).GetDeviceId() == CurrentPhysicalDevice.Value.GetDeviceId() && CurrentPhysicalDevice.Value.GetId() == deviceId)
                                {
                                    // The stored engine object is replaced so later reads see the
                                    // new state. An ejected or empty drive sends the wizard back
                                    // to its first page.
                                    CurrentPhysicalDevice.Value = devs.GetItem(i);
                                    TypeDeviceState state = devs.GetItem(i).GetState();
                                    if ((state == TypeDeviceState.vdsEjected) || (state == TypeDeviceState.vdsEmpty))
                                        Wizard.CurrentPage = Wizard.Pages[0];

                                    if (IsCurrentPage)
                                    {
                                        Tracer.TraceWrite("IsCurrentPage - Refreshing device info");
                                        GetDeviceInfo();
                                        FireCurrentPhysicalDeviceChanged();
                                    }
                                }
                            }
                        }
                        catch(Exception)
                        { 
                        }
                    }

                    // Only while this page is shown are names and device objects refreshed in
                    // place and the refreshed event raised.
                    if (IsCurrentPage)
                    {
                        UpdatePhysicalDeviceCollection();
                        FirePhysicalDevicesRefreshed();
                    }
                }));
            }
        }
        #endregion

        #region OnCurrentDiscTypeChanged()
        /// <summary>
        /// An empty hook for derived pages. The CurrentDiscType setter calls it before notifying
        /// bindings.
        /// </summary>
        public virtual void OnCurrentDiscTypeChanged()
        {

        }
        #endregion

        #region CreateDeviceCollection()
        /// <summary>
        /// Fills the drive list from the engine, sorts it by display name and selects the drive at
        /// BaseApp.CurrentDevice, or the drive matching a requested letter. Selecting a real drive
        /// runs GetDeviceInfo through the setter.
        /// </summary>
        protected void CreateDeviceCollection()
        {
            IDeviceManager devMgr = EngineHelper.DaemonEngine.GetDeviceManager();
            // Without a device manager, a message box is shown and the list is left as it is.
            if (devMgr == null)
            {
                DTMessageBox.Show("Device manager failed to load");
                return;
            }
            if (bForceRefresh)
            {
                // A forced refresh makes the engine re-scan (argument 1) before listing. Each
                // drive is also re-queried below.
                devMgr.RefreshDevices(1);
            }
            IPhysicalDeviceCollection devices = devMgr.GetPhysicalDevices();
            
            int count = devices.GetCount();

            if (physicalDevicesCollection == null)
            {
                physicalDevicesCollection = new ObservableCollection<ViewModelItemIPhysicalDevice>();
            }

            // The removal handler is attached to the instance that exists at this point.
            physicalDevicesCollection.CollectionChanged += OnPhysicalDevicesCollectionChanged;

            // A locked wizard leaves the list empty.
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
                return;

            for (int i = 0; i < count; i++)
            {
                IPhysicalDevice physicalDevice = devices.GetItem(i);
                if (bForceRefresh)
                {
                    physicalDevice.RefreshDeviceInfo(1);
                }
                IDeviceInfo devInfo = physicalDevice.GetDeviceInfo(0);
                uint tmpWriteMask = devInfo.GetDeviceWriteFormats();

                // A drive is listed when the ATAPI-only flag is set and it is ATAPI, when its
                // write mask has bit 4u, or when non-writable drives are allowed. With
                // m_bOnlyWritable true, mask 0x6 gives 0x6 & 4 = 4 and is listed. Mask 0x3 gives 0
                // and is skipped unless the ATAPI rule matches.
                if ((IsSelectOnlyATAPIPhysicalDevices && (physicalDevice.IsPhysicalATAPIDevice() == 1)) ||
                    ((tmpWriteMask & 4u) != 0 || !m_bOnlyWritable))
                {
                    physicalDevicesCollection.Add(new ViewModelItemIPhysicalDevice(EngineHelper.GetPhysicalDeviceName(physicalDevice), physicalDevice));
                }
            }
            // Replaces the list with a new instance sorted by display name. PhysicalDevices
            // returns the existing non-null field here, so no rebuild recursion occurs.
            physicalDevicesCollection = new ObservableCollection<ViewModelItemIPhysicalDevice>(PhysicalDevices.OrderBy(device => device.DisplayName));
            // Each item's GetLetter result goes through Convert.ToChar and is compared with the
            // first character of the requested letter. A match stores its index in
            // BaseApp.CurrentDevice for the selection below.
            if (_initialLetter != "")
            {
                char letter = _initialLetter.ElementAt(0);

                ViewModelItemIPhysicalDevice vmIPDfromLetter = physicalDevicesCollection.FirstOrDefault(item => Convert.ToChar(item.Value.GetLetter()) == letter);
                if (vmIPDfromLetter != null)
                {
                    BaseApp.CurrentDevice = physicalDevicesCollection.IndexOf(vmIPDfromLetter);
                }
                _initialLetter = ""; // ignore on next devices refresh if not used
            }

            // if we have some devices – if not – should be some UI to tell about devices absence (text)
            if (count != 0)
            {
                // protection from selection of wrong device
                if (BaseApp.CurrentDevice > physicalDevicesCollection.Count - 1)
                    BaseApp.CurrentDevice = 0;

                // An out-of-range index was reset to 0 just above, so CurrentDevice 3 with two
                // drives becomes 0. Index -1 or an empty filtered list leaves nothing selected.
                // The check uses the engine's count, not the filtered count.
                if ((physicalDevicesCollection.Count == 0) || (BaseApp.CurrentDevice == -1))
                    CurrentPhysicalDevice = null;
                else
                    CurrentPhysicalDevice = physicalDevicesCollection[BaseApp.CurrentDevice];
            }
            // Rebuilding the collection swaps in a new collection object, so the selection guard
            // is attached to the new collection as well.
            physicalDevicesCollection = new ObservableCollection<ViewModelItemIPhysicalDevice>(PhysicalDevices.OrderBy(device => device.DisplayName));
            physicalDevicesCollection.CollectionChanged += OnPhysicalDevicesCollectionChanged;
        }

        /// <summary>
        /// When a removal leaves the selection outside the list, the first remaining item is
        /// selected, or null when the list is empty.
        /// </summary>
        private void OnPhysicalDevicesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Remove && !PhysicalDevices.Contains(CurrentPhysicalDevice))
            {
                CurrentPhysicalDevice = PhysicalDevices.FirstOrDefault();
            }
        }
        #endregion

        #region GetDeviceInfo()
        /// <summary>
        /// Reloads everything shown for the selection. It clears the speeds, then either adds a
        /// placeholder entry or reads space, disk type, file system and speeds from the engine. It
        /// finishes by updating the info panel and the wizard's commands.
        /// </summary>
        protected virtual void GetDeviceInfo()
        {
            SpeedsCollection.Clear();
            currentSpeed = null;
            if (currentPhysicalDevice == null || currentPhysicalDevice.Value == null)
            {
                string noMediaStr = DTLocalization.GetString(8324);

                // Appends an entry for string id 8324 and selects the list's first element. That
                // selection calls back into this method only if the first element holds a real
                // drive.
                physicalDevicesCollection.Add(new ViewModelItemIPhysicalDevice(8324, null));
                CurrentPhysicalDevice = physicalDevicesCollection.ElementAt(0);

                CurrentDiscType = noMediaStr;
                FreeSpace = 0;
                UsedSpace = 0;
                MaxSpace = 0;
                
            }
            else
            {
                // A forced refresh re-queries the drive only when it is the same one that was
                // selected before the refresh. The flag is cleared at that point.
                if (bForceRefresh && prevDevice != null && prevDevice.GetDeviceId() == currentPhysicalDevice.Value.GetDeviceId())
                {
                    currentPhysicalDevice.Value.RefreshDeviceInfo(1);
                    bForceRefresh = false;
                }
                IDeviceInfo aDeviceInfo = currentPhysicalDevice.Value.GetDeviceInfo(0);
                FreeSpace = aDeviceInfo.GetDiskFreespace();
                CurrentDiskType = aDeviceInfo.GetDiskType();
                UsedSpace = aDeviceInfo.GetMediaInfo().GetSize();
                // Capacity is free plus used space. For example, 300 MB free and 400 MB used give
                // a MaxSpace of 700 MB.
                MaxSpace = _freeSpace + _usedSpace;
                CurrentDiscFS = aDeviceInfo.GetDiskFileSystem();

                // USB drives report their drive format. Other drives get a string built from the
                // engine's file-system data.
                if (currentPhysicalDevice.Value is UsbInfo)
                {
                    FileSystemStr = ((UsbInfo)currentPhysicalDevice.Value).DriveFormat;
                }
                else
                {
                    FileSystemStr = EngineHelper.GetFileSystemString(aDeviceInfo.GetDiskFileSystem());
                }

                // Media with no file-system string but with an audio track get a localized label
                // instead.
                if (FileSystemStr == "" && IsAudioTrackPresent(currentPhysicalDevice.Value))
                {
                    FileSystemStr = DTLocalization.GetString(8283);
                }
                selectedDeviceIsWritable = Convert.ToBoolean(aDeviceInfo.GetDiskIsWritable());

                // The speed list mode is 0 when only writable drives are listed and 1 otherwise.
                // The first speed returned becomes the current one.
                int mode = 0;
                if (!m_bOnlyWritable) mode = 1;

                int count = aDeviceInfo.GetSupportedSpeedsCount(mode);
                for (int i = 0; i < count; i++)
                {
                    TSpeed speed = aDeviceInfo.GetSupportedSpeed(mode, i);
                    SpeedsCollection.Add(new ViewModelItem<TSpeed>(EngineHelper.GetSpeed(speed), speed));
                }
                if (count != 0)
                {
                    CurrentSpeed = SpeedsCollection[0];
                }                   
                // Remembers the selected index so the next CreateDeviceCollection selects the same
                // position. IndexOf gives -1 when the item is not in the list.
                BaseApp.CurrentDevice = PhysicalDevices.IndexOf(CurrentPhysicalDevice);

                // The engine's disk type text replaces the display text, which runs the
                // CurrentDiscType setter's redraw.
                CurrentDiscType = aDeviceInfo.GetDiskTypeStr();

                OnPropertyChanged("IsSpeedEnabled");
                OnPropertyChanged("SpeedsCollection");
                OnPropertyChanged("CurrentSpeed");
            }
            SetDiscInfoPanelStatus();

            Wizard.RefreshCommands();
        }

        /// <summary>
        /// Refreshes the display name and engine object of drives already in the list, matched by
        /// device id. It adds and removes nothing. Drives with an empty model or without the write
        /// bit are skipped when only writable drives are allowed.
        /// </summary>
        private void UpdatePhysicalDeviceCollection()
        {
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
            {
                return;
            }
            if (currentPhysicalDevice == null || currentPhysicalDevice.Value == null)
            {
                return;
            }

            IPhysicalDeviceCollection devices = EngineHelper.DaemonEngine.GetDeviceManager().GetPhysicalDevices();

            for (int i = 0; i < devices.GetCount(); i++)
            {
                IPhysicalDevice physicalDevice = devices.GetItem(i);
                IDeviceInfo devInfo = physicalDevice.GetDeviceInfo(0);
                uint tmpWriteMask = devInfo.GetDeviceWriteFormats();

                if (devInfo.GetModel() != "")
                {
                    if (((tmpWriteMask & 4u) != 0 || !m_bOnlyWritable))
                    {
                        ViewModelItemIPhysicalDevice devItem = PhysicalDevices.FirstOrDefault(dev => dev != null && dev.Value != null && dev.Value.GetDeviceId() == physicalDevice.GetDeviceId());
                        if (devItem != null)
                        {
                            devItem.DisplayName = EngineHelper.GetPhysicalDeviceName(physicalDevice);
                            devItem.Value = physicalDevice;
                        }
                    }
                }
            }
            OnPropertyChanged("PhysicalDevices");
        }

        /// <summary>
        /// Scans the media's tracks and returns true at the first audio track. Media with no tracks
        /// gives false.
        /// </summary>
        private bool IsAudioTrackPresent(IPhysicalDevice Device)
        {
            int i, n;

            IMediaInfo iMI;
            TTrackInfo iTrack;
            iMI = Device.GetDeviceInfo(0).GetMediaInfo();
            n = iMI.GetTracksNum();
            for (i = 0; i < n; i++)
            {
                iTrack = iMI.GetTrack(i, 1);
                if (iTrack.TrackType == TTrackType.ttAudio)
                    return true;
            }
            return false;
        }
        #endregion

        #region OnTimer(object sender, EventArgs e)
        private void OnTimer(object sender, EventArgs e)
        {
            OnDeviceRefresh();
        }
        #endregion

        #region OnDeviceRefresh()
        /// <summary>
        /// Second step of RefreshDevices. A locked wizard returns before the timer is stopped, so
        /// the tick recurs every second and IsRefreshing stays true.
        /// </summary>
        private void OnDeviceRefresh()
        {
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
                return;

            // The list is cleared before the rebuild because CreateDeviceCollection appends to the
            // existing instance.
            physicalDevicesCollection.Clear();
            CreateDeviceCollection();

            OnPropertyChanged("PhysicalDevices");

            // Reloads media data for whatever CreateDeviceCollection selected, or adds the
            // placeholder when nothing real is selected.
            GetDeviceInfo();

            timer.Stop();
            IsRefreshing = false;

            // Runs after GetDeviceInfo because the file-system choices depend on the CurrentDiscFS
            // it just read.
            CreateFileSystemCollection();

            if (PostUpdateProjectTree != null)
                PostUpdateProjectTree();

            FirePhysicalDevicesRefreshed();
        }
        #endregion

        #endregion
        //---------------------------------------------------------------------------

        #region Properties

        private bool m_bOnlyWritable = true;
        /// <summary>
        /// Empty means no drive letter was requested. SetInitialDeviceLetter sets it, and
        /// CreateDeviceCollection clears it after one use.
        /// </summary>
        private string _initialLetter = "";
        /// <summary>
        /// Optional callback that runs after each timed refresh, once the file-system list is
        /// rebuilt.
        /// </summary>
        public Action PostUpdateProjectTree;

        #region MediaTypeStr
        /// <summary>
        /// Null for a custom size. Otherwise it is the current disc type text, or a localized
        /// default when that text is empty.
        /// </summary>
        public override string MediaTypeStr
        {
            get
            {
                if (IsCustomSize())
                    return null;

                string discTypeStr = DTLocalization.GetString(4372);
                if (!string.IsNullOrEmpty(CurrentDiscType))
                    discTypeStr = CurrentDiscType;

                return discTypeStr;
            }
        }
        #endregion

        #region MediaSizeStr
        /// <summary>
        /// Null whenever MediaTypeStr is null or the size is custom. USB drives show the size
        /// alone, and other drives wrap it as " (" + size + ")" to follow the type text.
        /// </summary>
        public override string MediaSizeStr
        {
            get
            {
                if (MediaTypeStr == null)
                    return null;

                if (IsCustomSize())
                    return null;

                if (IsUsbMode)
                    return EngineHelper.GetFileSizeString(MaxSpace);

                return " (" + EngineHelper.GetFileSizeString(MaxSpace) + ")";
            }
        }
        #endregion

        #region Verify
        private bool _verify;

        public bool Verify
        {
            get { return _verify; }
            set
            {
                if (value == _verify)
                    return;

                _verify = value;
                OnPropertyChanged("Verify");
            }
        }
        #endregion

        #region Finalize
        private bool _finalize;

        public bool Finalize
        {
            get { return _finalize; }
            set
            {
                if (value == _finalize)
                    return;

                _finalize = value;
                OnPropertyChanged("Finalize");
            }
        }

        /// <summary>
        /// Media that is not RW always allows finalizing. On RW media it is allowed for an unused
        /// dtDVDRWSR disc or when an erase is requested. Otherwise, reading this property also sets
        /// Finalize to false.
        /// </summary>
        public virtual bool FinalizeEnabled
        {
            get
            {
                if (EngineHelper.IsRWDisc(this.CurrentDiskType))
                {
                    if ((CurrentDiskType == DiskType.dtDVDRWSR && UsedSpace == 0) || NeedErase)
                    {
                        return true;
                    }
                    else
                    {
                        this.Finalize = false;
                        return false;
                    }
                }

                return true;
            }
        }
        #endregion

        #region DeleteFiles
        private bool _deleteFiles;

        public bool DeleteFiles
        {
            get { return _deleteFiles; }
            set
            {
                if (value == _deleteFiles)
                    return;

                _deleteFiles = value;
                OnPropertyChanged("DeleteFiles");
            }
        }
        #endregion

        #region CurrentProjectContinuationMode
        private ProjectContinuationMode _currentProjectContinuationMode;

        public virtual ProjectContinuationMode CurrentProjectContinuationMode
        {
            get
            {
                // The getter derives the mode from NeedErase; the stored field only keeps the
                // last value set.
                return NeedErase ? ProjectContinuationMode.New : ProjectContinuationMode.Continue;
            }
            // Compares with the derived getter, then stores the value and sets NeedErase true only
            // for New. For example, setting Continue makes NeedErase false, so the getter then
            // reports Continue.
            set
            {
                if (CurrentProjectContinuationMode == value)
                    return;

                _currentProjectContinuationMode = value;
                NeedErase = value == ProjectContinuationMode.New;

                OnPropertyChanged("CurrentProjectContinuationMode");
            }
        }
        #endregion

        #region VisibilityFileSystem
        public Visibility VisibilityFileSystem
        {
            get
            {
                // Shown for BurnData and for the four image create and edit wizards.
                if (Wizard.WizardType == ProjectType.BurnData ||
                    Wizard.WizardType == ProjectType.CreateAudioImage ||
                    Wizard.WizardType == ProjectType.EditAudioImage ||
                    Wizard.WizardType == ProjectType.CreateDataImage ||
                    Wizard.WizardType == ProjectType.EditDataImage)
                    return Visibility.Visible;
                
                return Visibility.Collapsed;
            }
        }
        #endregion

        #region VisibilitySpeeds
        public Visibility VisibilitySpeeds
        {
            get
            {
                // Speeds are shown only in burn mode.
                if (IsBurnMode)
                    return Visibility.Visible;
                
                return Visibility.Collapsed;
            }
        }
        #endregion

        #region VisibilityFinalize
        public Visibility VisibilityFinalize
        {
            get
            {
                // Hidden outside burn mode and for BurnAudio.
                if (!IsBurnMode || Wizard.WizardType == ProjectType.BurnAudio)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }
        #endregion

        #region VisibilityVerify
        public Visibility VisibilityVerify
        {
            get
            {
                // Hidden in the same cases as the Finalize option.
                if (!IsBurnMode || Wizard.WizardType == ProjectType.BurnAudio)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }
        #endregion

        #region VisibilityProtectByPassword
        public Visibility VisibilityProtectByPassword
        {
            get
            {
                // Only the BurnData wizard offers password protection.
                if (Wizard.WizardType == ProjectType.BurnData)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }
        #endregion

        #region VisibilityDeleteFiles
        public Visibility VisibilityDeleteFiles
        {
            get
            {
                // Shown in burn mode only.
                if (IsBurnMode)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }
        #endregion

        #region FileSystems
        /// <summary>
        /// Rebuilds the file-system choices from CurrentDiscFS and the continuation mode. In
        /// Continue mode, UDF and ISO9660 + Joliet are both offered. In New mode, UDF needs no
        /// Joliet on the disc and ISO9660 + Joliet needs no UDF. For example, New on a disc with
        /// none of the flags set gives UDF, then ISO9660 + Joliet, and UDF is selected.
        /// </summary>
        public virtual void CreateFileSystemCollection()
        {

            if (filesystemsCollection == null)
                filesystemsCollection = new ObservableCollection<ViewModelItem<DiskFileSystemType>>();
            else
                filesystemsCollection.Clear();

            if (CurrentDiscFS.bJolietPresent == 0 || CurrentProjectContinuationMode == ProjectContinuationMode.Continue)
                filesystemsCollection.Add(new ViewModelItem<DiskFileSystemType>("UDF", DiskFileSystemType.fsUDF));

            if (CurrentDiscFS.bUDFPresent == 0 || CurrentProjectContinuationMode == ProjectContinuationMode.Continue)
                filesystemsCollection.Add(new ViewModelItem<DiskFileSystemType>("ISO9660 + Joliet", DiskFileSystemType.fsISO9660Joliet));

            // Here the continuation mode must be New, the enum's value 0.
            if (CurrentDiscFS.bISO9660Present == 1 && CurrentDiscFS.bUDFPresent == 1 && CurrentProjectContinuationMode == ProjectContinuationMode.New)
            {
                filesystemsCollection.Add(new ViewModelItem<DiskFileSystemType>("UDF", DiskFileSystemType.fsUDF));
            }

            OnPropertyChanged("FileSystemsCollection");
            // The first choice becomes current. An empty list gets a new UDF item as the current
            // value, and that item is not added to the collection.
            if (filesystemsCollection.Count > 0)
                CurrentFileSystem = filesystemsCollection[0];
            else
                CurrentFileSystem = new ViewModelItem<DiskFileSystemType>("UDF", DiskFileSystemType.fsUDF);
        }

        public ObservableCollection<ViewModelItem<DiskFileSystemType>> FileSystemsCollection
        {
            get
            {
                // The list is built lazily on first read. OnDeviceRefresh rebuilds it after each
                // refresh.
                if (filesystemsCollection == null)
                    CreateFileSystemCollection();

                return filesystemsCollection;
            }
        }

        #region CurrentFileSystems
        public ViewModelItem<DiskFileSystemType> CurrentFileSystem
        {
            get { return currentFileSystem; }
            set
            {
                if (currentFileSystem == value)
                    return;

                currentFileSystem = value;
                OnPropertyChanged("CurrentFileSystem");
            }
        }
        #endregion
        #endregion

        #endregion
    }

}
