/*
 * Wizard-page view model base that turns a disc's free, used, planned and maximum byte counts into
 * the strings, percentages and WPF visibilities of a capacity graphic and its legend.
 * SetDiscInfoPanelStatus sorts the current numbers into one DiscInfoPanelStatus. Assigning
 * InfoPanelStatus raises change notifications for every display property through
 * RefreshDeviceGraphicalInfo, so the bindings re-read the computed getters. Setting PlannedSpace
 * and toggling NeedErase both re-run that classification. FreeSpace and UsedSpace only notify
 * their own values and the summary text. Subclasses supply the media type text and whether a
 * custom size applies.
 */
using JalraLia.NET.Common.Localization;
using DotNetCommon.Enums;
using DotNetCommon.Interfaces;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using EngineLib;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace DotNetCommon.ViewModel.Wizards.Pages.Base
{
    public abstract class DeviceGraphicalInfo : DTWizardPageBaseVM, IDeviceGraphicalInfo, INotifyPropertyChanged
    {
        #region Constructors
        public DeviceGraphicalInfo(DTWizardBase wizard, bool isBurnMode = true, bool isEditMode = false) : base(wizard)
        {
            IsBurnMode = isBurnMode;
            // The summary text is fetched from localization on every read, so a language switch
            // only has to re-raise its notification.
            TranslationManager.Instance.LanguageChanged += (sender, args) => OnPropertyChanged(nameof(DT10YouAreUsingSpaceStr));
        }
        #endregion Constructors

        #region Fields
        private bool _isBurnMode;
        /// <summary>
        /// Decides whether SetDiscInfoPanelStatus may pick PlannedShow when nothing is planned.
        /// When false, any disc with room goes to PlannedShow instead of EmptyDiscShow or
        /// UsedSpaceShow.
        /// </summary>
        public bool IsBurnMode
        {
            get
            {
                return this._isBurnMode;
            }
            set
            {
                if (this._isBurnMode == value)
                {
                    return;
                }
                this._isBurnMode = value;
                this.OnPropertyChanged("IsBurnMode");
            }
        }

        /// <summary>
        /// When true, SetDiscInfoPanelStatus returns CustomShow before looking at any space value.
        /// The summary text then shows only the amount in use, with no capacity.
        /// </summary>
        protected abstract bool IsCustomSize();

        /// <summary>
        /// Raises change notifications for every value derived from InfoPanelStatus or the space
        /// counts, including some named only by string. Runs on every InfoPanelStatus assignment,
        /// even when the value is unchanged.
        /// </summary>
        public void RefreshDeviceGraphicalInfo()
        {
            OnPropertyChanged(nameof(VisibilityNoDeviceFill));
            OnPropertyChanged(nameof(VisibilityCustomDeviceFill));
            OnPropertyChanged(nameof(VisibilityEmptyDeviceFill));
            OnPropertyChanged(nameof(VisibilityUsedSpaceFill));
            OnPropertyChanged(nameof(VisibilityPlannedSpaceFill));
            OnPropertyChanged(nameof(VisibilityExceededSpaceFill));
            OnPropertyChanged(nameof(VisibilityFinalized));
            OnPropertyChanged(nameof(VisibilityLegend));
            OnPropertyChanged(nameof(VisibilityFreeSpaceLegend));
            OnPropertyChanged(nameof(VisibilityUsedSpaceLegend));
            OnPropertyChanged(nameof(VisibilityPlannedSpaceLegend));
            OnPropertyChanged(nameof(VisibilityExceededSpaceLegend));
            OnPropertyChanged(nameof(AvailableSpaceStr));
            OnPropertyChanged(nameof(UsedSpaceStr));
            OnPropertyChanged(nameof(PlannedSpaceStr));
            OnPropertyChanged(nameof(ExceededSpaceStr));
            OnPropertyChanged(nameof(FileSystemStr));
            OnPropertyChanged(nameof(MediaSizeStr));
            OnPropertyChanged(nameof(MediaTypeStr));
            OnPropertyChanged(nameof(ExceededSpaceStr));
            OnPropertyChanged(nameof(UsedSpacePercentage));
            OnPropertyChanged(nameof(PlannedSpacePercentage));
            OnPropertyChanged("FinalizeEnabled");
            OnPropertyChanged("AvailableImageTypes");
            OnPropertyChanged(nameof(VisibilityNeedErase));
            OnPropertyChanged("CurrentMaxDiscSpace");
            OnPropertyChanged("IsSpeedEnabled");
            OnPropertyChanged("CopyOnFlyEnabled");
            OnPropertyChanged("NextIsEnabled");
            OnPropertyChanged(nameof(DT10YouAreUsingSpaceStr));
        }

        /// <summary>
        /// The fill properties return Hidden rather than Collapsed, so each layer keeps its place
        /// in the WPF layout while invisible.
        /// </summary>
        public Visibility VisibilityNoDeviceFill
        {
            get
            {
                if (InfoPanelStatus == DiscInfoPanelStatus.NoDisc)
                    return Visibility.Visible;
                else return Visibility.Hidden;
            }
        }

        public Visibility VisibilityCustomDeviceFill
        {
            get
            {
                if (InfoPanelStatus == DiscInfoPanelStatus.CustomShow)
                    return Visibility.Visible;
                else return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Shown in the empty, used-space and planned states, so this layer appears together with
        /// the used or planned fill.
        /// </summary>
        public Visibility VisibilityEmptyDeviceFill
        {
            get
            {
                if (InfoPanelStatus == DiscInfoPanelStatus.EmptyDiscShow ||
                    InfoPanelStatus == DiscInfoPanelStatus.UsedSpaceShow ||
                    InfoPanelStatus == DiscInfoPanelStatus.PlannedShow)
                    return Visibility.Visible;
                else return Visibility.Hidden;
            }
        }

        public virtual Visibility VisibilityUsedSpaceFill
        {
            get
            {
                if (this.InfoPanelStatus == DiscInfoPanelStatus.UsedSpaceShow)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public virtual Visibility VisibilityPlannedSpaceFill
        {
            get
            {
                if (InfoPanelStatus == DiscInfoPanelStatus.PlannedShow)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public virtual Visibility VisibilityExceededSpaceFill
        {
            get
            {
                if (this.InfoPanelStatus == DiscInfoPanelStatus.ExceededSpaceShow)
                    return Visibility.Visible;
                else return Visibility.Hidden;
            }
        }

        public Visibility VisibilityFinalized
        {
            get
            {
                if (InfoPanelStatus != DiscInfoPanelStatus.FinalizedShow)
                    return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }

        /// <summary>
        /// The legend is removed from layout while the wizard is locked, whatever the disc state.
        /// </summary>
        public Visibility VisibilityLegend
        {
            get
            {
                if (Wizard.IsWizardUnlocked == false)
                    return Visibility.Collapsed;

                if (InfoPanelStatus == DiscInfoPanelStatus.NoDisc)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// In PlannedShow the free-space entry appears only for the five listed wizard types. It is
        /// collapsed in NoDisc, CustomShow and FinalizedShow.
        /// </summary>
        public virtual Visibility VisibilityFreeSpaceLegend
        {
            get
            {
                if (InfoPanelStatus == DiscInfoPanelStatus.EmptyDiscShow ||
                    InfoPanelStatus == DiscInfoPanelStatus.UsedSpaceShow ||
                    InfoPanelStatus == DiscInfoPanelStatus.ExceededSpaceShow
                    || (InfoPanelStatus == DiscInfoPanelStatus.PlannedShow &&
                    (Wizard.WizardType == ProjectType.BurnAudio ||
                    Wizard.WizardType == ProjectType.BurnData ||
                    Wizard.WizardType == ProjectType.CreateAudioImage ||
                    Wizard.WizardType == ProjectType.CreateDataImage ||
                    Wizard.WizardType == ProjectType.WriteProtectedData)))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public virtual Visibility VisibilityUsedSpaceLegend
        {
            get
            {
                if ((InfoPanelStatus == DiscInfoPanelStatus.FinalizedShow) ||
                    InfoPanelStatus == DiscInfoPanelStatus.UsedSpaceShow)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Visible in every state except FinalizedShow, including NoDisc and CustomShow.
        /// </summary>
        public virtual Visibility VisibilityPlannedSpaceLegend
        {
            get
            {
                if (InfoPanelStatus == DiscInfoPanelStatus.FinalizedShow)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public virtual Visibility VisibilityExceededSpaceLegend
        {
            get
            {
                if (InfoPanelStatus == DiscInfoPanelStatus.FinalizedShow ||
                    InfoPanelStatus == DiscInfoPanelStatus.CustomShow)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Raw free byte count. The FreeSpace getter overrides it with MaxSpace while NeedErase is
        /// set, but MaxSpace reads this field directly.
        /// </summary>
        protected long _freeSpace = 0;
        private string _fileSystemStr;
        public virtual string FileSystemStr
        {
            get
            {
                return this._fileSystemStr;
            }
            set
            {
                if (this._fileSystemStr == value)
                {
                    return;
                }
                this._fileSystemStr = value;
                this.OnPropertyChanged("FileSystemStr");
            }
        }

        /// <summary>
        /// Returns the capacity in parentheses with a leading space, to follow the media type text.
        /// Returns null when there is no media type.
        /// </summary>
        public virtual string MediaSizeStr
        {
            get
            {
                if (MediaTypeStr != null)
                {
                    return " (" + EngineHelper.GetFileSizeString(MaxSpace) + ")";
                }
                return null;
            }
        }

        /// <summary>
        /// A finalized disc shows zero available. A negative AvailableSpace, meaning the plan
        /// overflows, is clamped to zero for display.
        /// </summary>
        public virtual string AvailableSpaceStr
        {
            get
            {
                if (this.InfoPanelStatus == DiscInfoPanelStatus.FinalizedShow)
                {
                    return EngineHelper.GetFileSizeString(0);
                }
                return (EngineHelper.GetFileSizeString(AvailableSpace > 0 ? AvailableSpace : 0));
            }
        }

        public virtual string PlannedSpaceStr
        {
            get
            {
                return EngineHelper.GetFileSizeString(PlannedSpace);
            }
        }

        /// <summary>
        /// ExceededSpace is positive only on overflow, so this shows zero in the normal case.
        /// </summary>
        public virtual string ExceededSpaceStr
        {
            get
            {
                return EngineHelper.GetFileSizeString(ExceededSpace > 0 ? ExceededSpace : 0);
            }
        }

        /// <summary>
        /// With NeedErase set, the current content will be erased, so it is shown as zero used.
        /// </summary>
        public virtual string UsedSpaceStr
        {
            get
            {
                return EngineHelper.GetFileSizeString(NeedErase ? 0 : UsedSpace);
            }
        }

        public virtual string FinalizedSpaceStr
        {
            get
            {
                return EngineHelper.GetFileSizeString(MaxSpace > 0 ? MaxSpace : 0);
            }
        }

        private bool _needErase;
        /// <summary>
        /// If the lookup or string.Format throws, the exception is swallowed. The result is then
        /// either the fixed fallback text or the unformatted template. The amount in use is
        /// PlannedSpace alone when erasing, else UsedSpace + PlannedSpace. Example: used 300 MB and
        /// planned 200 MB gives 500 MB. The non-custom template also receives MaxSpace.
        /// </summary>
        public virtual string DT10YouAreUsingSpaceStr
        {
            get
            {
                string res = "LOCALIZATION ERROR STRING BAD FORMAT";
                try
                {
                    if (IsCustomSize())
                    {
                        res = DTLocalization.GetString(9097);
                        res = string.Format(res, EngineHelper.GetFileSizeString(NeedErase ? PlannedSpace : UsedSpace + PlannedSpace));
                    }
                    else
                    {
                        res = DTLocalization.GetString(8978);
                        res = string.Format(res, EngineHelper.GetFileSizeString(NeedErase ? PlannedSpace : UsedSpace + PlannedSpace), EngineHelper.GetFileSizeString(MaxSpace));
                    }
                }
                catch (Exception) { }
                return res;
            }
        }
        #endregion Fields

        #region FileDataGraphicalInfo properties
        DiscInfoPanelStatus _discInfoPanelStatus;
        public DiscInfoPanelStatus InfoPanelStatus
        {
            get { return this._discInfoPanelStatus; }
            // There is no equality check, so every assignment refreshes all bindings.
            set { _discInfoPanelStatus = value; RefreshDeviceGraphicalInfo(); }
        }

        public abstract string MediaTypeStr { get; }

        public DiskType CurrentDiskType { get; set; }

        /// <summary>
        /// Collapsed when the disc has no content and no erase is requested. Also collapsed when
        /// EngineHelper.IsRWDisc reports the disc type as not rewritable.
        /// </summary>
        public virtual Visibility VisibilityNeedErase
        {
            get
            {
                if (UsedSpace == 0 && !NeedErase)
                    return Visibility.Collapsed;
                if (!EngineHelper.IsRWDisc(CurrentDiskType))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The erase choice changes used text, the status and the summary text. OnAfterEraseChanged
        /// runs after the NeedErase notification and before the summary text notification.
        /// </summary>
        public virtual bool NeedErase
        {
            get
            {
                return this._needErase;
            }
            set
            {
                if (this._needErase == value)
                {
                    return;
                }
                this._needErase = value;
                this.OnPropertyChanged("NextIsEnabled");
                this.OnPropertyChanged("UsedSpaceStr");
                this.OnPropertyChanged("NeedErase");
                OnAfterEraseChanged();
                this.OnPropertyChanged("DT10YouAreUsingSpaceStr");
            }
        }

        /// <summary>
        /// By default the panel status is recomputed, because FreeSpace, AvailableSpace and the
        /// PlannedShow test all depend on NeedErase.
        /// </summary>
        protected virtual void OnAfterEraseChanged()
        {
            SetDiscInfoPanelStatus();
        }

        /// <summary>
        /// While erasing, the whole capacity counts as free. The setter still compares and stores
        /// the raw _freeSpace value.
        /// </summary>
        public virtual long FreeSpace
        {
            get
            {
                if (NeedErase)
                    return MaxSpace;
                return _freeSpace;
            }
            set
            {
                if (_freeSpace == value)
                {
                    return;
                }
                _freeSpace = value;
                this.OnPropertyChanged("FreeSpace");
                this.OnPropertyChanged("DT10YouAreUsingSpaceStr");
            }
        }

        protected long _usedSpace;
        /// <summary>
        /// Changing it does not recompute InfoPanelStatus. Callers change PlannedSpace or call
        /// SetDiscInfoPanelStatus for that.
        /// </summary>
        public virtual long UsedSpace
        {
            get
            {
                return this._usedSpace;
            }
            set
            {
                if (this._usedSpace == value)
                {
                    return;
                }
                this._usedSpace = value;
                this.OnPropertyChanged("UsedSpace");
                this.OnPropertyChanged("DT10YouAreUsingSpaceStr");
            }
        }

        /// <summary>
        /// Goes negative when the plan does not fit. Example: free 700 and planned 800 gives -100,
        /// so ExceededSpace is 100. While erasing, both branches yield MaxSpace, because FreeSpace
        /// already returns it.
        /// </summary>
        public virtual long AvailableSpace
        {
            get
            {
                return (NeedErase ? MaxSpace : FreeSpace) - PlannedSpace;
            }
        }

        private long _plannedSpace = 0;
        /// <summary>
        /// There is no equality check. Every assignment reclassifies the panel and refreshes the
        /// space strings, even with the same value.
        /// </summary>
        public virtual long PlannedSpace
        {
            get
            {
                return this._plannedSpace;
            }
            set
            {
                this._plannedSpace = value;
                this.SetDiscInfoPanelStatus();
                this.OnPropertyChanged("PlannedSpaceStr");
                this.OnPropertyChanged("ExceededSpaceStr");
                this.OnPropertyChanged("AvailableSpaceStr");
                this.OnPropertyChanged("DT10YouAreUsingSpaceStr");
            }
        }

        public virtual long ExceededSpace
        {
            get
            {
                return -AvailableSpace;
            }
        }

        /// <summary>
        /// A value of -1 means capacity was never set, so it is derived from free plus used. The
        /// getter reads _freeSpace and not FreeSpace, since FreeSpace calls back into MaxSpace
        /// while erasing and would recurse without end. The setter raises no notification.
        /// </summary>
        protected long _maxSpace = -1;
        public virtual long MaxSpace
        {
            get
            {
                if (_maxSpace >= 0)
                {
                    return _maxSpace;
                }
                return _freeSpace + UsedSpace;
            }
            set
            {
                _maxSpace = value;
            }
        }

        /// <summary>
        /// Zero when capacity is unknown or zero, which avoids dividing by zero. Capped at 100.
        /// Example: used 300 of 700 gives about 42.86.
        /// </summary>
        public virtual double UsedSpacePercentage
        {
            get
            {
                double percent = 0;
                if (MaxSpace > 0)
                {
                    percent = UsedSpace * 100.0 / MaxSpace;
                }
                if (percent > 100)
                {
                    percent = 100;
                }
                return percent;
            }
        }

        /// <summary>
        /// Counts used plus planned unless erasing. Example: used 300, planned 200, max 700 gives
        /// about 71.43. Erasing with the same numbers gives about 28.57. Capped at 100.
        /// </summary>
        public virtual double PlannedSpacePercentage
        {
            get
            {
                if (MaxSpace > 0)
                {
                    double percent = (NeedErase ? PlannedSpace : PlannedSpace + UsedSpace) * 100.0 / MaxSpace;
                    if (percent > 100)
                    {
                        percent = 100;
                    }
                    return percent;
                }
                return 0;
            }
        }

        /// <summary>
        /// Branches are checked in priority order: custom size, finalized, no disc, exceeded,
        /// planned, empty, then used. The first match wins and triggers a full refresh. If none
        /// matches, InfoPanelStatus keeps its previous value and nothing is raised.
        /// </summary>
        public void SetDiscInfoPanelStatus()
        {

            if (IsCustomSize())
            {
                InfoPanelStatus = DiscInfoPanelStatus.CustomShow;
                return;
            }

            // A disc counts as finalized only when its media type is known, it has content and no
            // free space. Even then, the GrabImage, BurnData and BurnAudio wizards skip this
            // state.
            if (!string.IsNullOrEmpty(MediaTypeStr))
            {
                if (UsedSpace > 0 && FreeSpace == 0 && (Wizard.WizardType != ProjectType.GrabImage &&
                    Wizard.WizardType != ProjectType.BurnData &&
                    Wizard.WizardType != ProjectType.BurnAudio))
                {
                    InfoPanelStatus = DiscInfoPanelStatus.FinalizedShow;
                    return;
                }
            }
            // Zero capacity here means either an explicit MaxSpace of 0, or an unset capacity with
            // zero free and zero used space.
            if (MaxSpace == 0)
            {
                InfoPanelStatus = DiscInfoPanelStatus.NoDisc;
                return;
            }
            if (ExceededSpace > 0)
            {
                InfoPanelStatus = DiscInfoPanelStatus.ExceededSpaceShow;
                return;
            }

            // Erasing or running outside burn mode shows the planned view even with nothing
            // planned.
            if (PlannedSpace > 0 || NeedErase || !IsBurnMode)
            {
                InfoPanelStatus = DiscInfoPanelStatus.PlannedShow;
                return;
            }
            if (UsedSpace == 0 && FreeSpace > 0 && PlannedSpace == 0)
            {
                InfoPanelStatus = DiscInfoPanelStatus.EmptyDiscShow;
                return;
            }
            if (PlannedSpace == 0 && UsedSpace > 0)
            {
                InfoPanelStatus = DiscInfoPanelStatus.UsedSpaceShow;
                return;
            }
        }
        #endregion FileDataGraphicalInfo properties
    }
}
