/*
 * Shows the progress of a wizard's long-running operation. Callbacks arrive from the engine
 * through the three handler interfaces; most are marshalled onto the dispatcher and turned into
 * bindable progress, log, timer, taskbar and button state. OnShowPage starts a run: it resets
 * state with RefreshPage, picks the page name and running text for the current WizardType, sets
 * the taskbar state and starts a one-second timer. While running, SetProgress folds stage numbers
 * into one percentage and estimates time left, and OnBurnMessage appends log lines. Cancelling
 * sets a shared flag that the engine polls. OnFinish or OnActionFinished ends in FinishOp, which
 * settles the result and re-enables navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using System.Windows.Threading;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;
using ElriNex;
using DotNetCommon.Utils;
using DotNetCommon.View.SecondaryWindows;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using EngineLib;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class ProgressPageVM : DTWizardPageBaseVM, IMediaProcessLogHandler, IDSAsyncResultHandler, IProgressEvents
    {
        /// <summary>
        /// Log lines shown in the list. OnBurnMessage adds one for each non-empty engine message,
        /// and FinishOp adds a closing line. RefreshPage clears it only while ClearLogOnRefresh is
        /// true.
        /// </summary>
        public ObservableCollection<LogTextItem> LogTextItems;
        /// <summary>
        /// Storyboards assigned from outside this class. FinishOp stops them with null-conditional
        /// calls, so either may be left null.
        /// </summary>
        public Storyboard discAnimated;
        public Storyboard ramAnimated;
        /// <summary>
        /// Backing field for IsIndeterminate. The setter has no equality check, so every assignment
        /// raises change notifications.
        /// </summary>
        private bool bIndeterminate;
        private Visibility _visibilityLogListView;
        /// <summary>
        /// Set only when the theme check in the constructor matches. It decides whether a
        /// TaskbarItemInfo is created, which is why every taskbar update checks for null first.
        /// </summary>
        private bool makeTaskBar;
        private LogTextItem _selectedLogItem;
        private int _currentBufferStatusPos;
        private int _currentProgressPos;
        private string _progressText;
        private bool _isCanceling;
        private bool _isOperationFinished;
        private bool _isOperationInProgress;
        private bool _isFailed;
        private Window _hostWindow;
        private SolidColorBrush _operationResultForeground;
        private string _discTypeStr;
        private string _discSizeStr;
        private string _wizardPageName;
        /// <summary>
        /// Counts password prompts in OnMessageEdit. When it is non-zero, an error box is shown
        /// before the next prompt. OnReopen resets it to zero.
        /// </summary>
        private int _passAttempts;
        /// <summary>
        /// Optional override of the wizard's own type. While it is null, WizardType falls back to
        /// Wizard.WizardType.
        /// </summary>
        private ProjectType? _wizardType = null;
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Whole seconds since the run started, advanced by OnTimer. RefreshPage resets it to zero.
        /// </summary>
        private int _secondsCounter;
        /// <summary>
        /// Estimated seconds remaining, computed only in SetProgress. Zero hides both TimeLeft and
        /// TimeLeftStr.
        /// </summary>
        private int _leftSecs;
        /// <summary>
        /// Environment.TickCount captured when progress starts. SetProgress measures elapsed time
        /// from it.
        /// </summary>
        private int _ticksCounter;
        private int _result;
        /// <summary>
        /// Used both as the milliseconds-per-second divisor in SetProgress and as the polling delay
        /// in WaitForFinished.
        /// </summary>
        private const int AwaitStep = 1000;
        /// <summary>
        /// Current stage and stage count set by the engine. SetProgress uses them to scale a
        /// per-stage percentage into an overall one.
        /// </summary>
        private int m_nStage;
        private int m_nMaxStages;
        private int currentFileProgress;
        private Dictionary<string, string> _operationDescriptionDictionary;

        /// <summary>
        /// Native uxtheme call used only by the constructor to read the active visual style file
        /// name into a caller-sized buffer.
        /// </summary>
        [DllImport(@"uxtheme", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern int GetCurrentThemeName(
            StringBuilder stringThemeName, int lengthThemeName,
            StringBuilder stringColorName, int lengthColorName,
            StringBuilder stringSizeName, int lengthSizeName);

        public bool IsCancelling
        {
            get => _isCanceling;
            set
            {
                if (_isCanceling == value)
                    return;
                _isCanceling = value;
                OnPropertyChanged();
            }
        }

        public bool IsOperationFinished
        {
            get => _isOperationFinished;
            set
            {
                if (_isOperationFinished == value)
                    return;
                _isOperationFinished = value;
                OnPropertyChanged();
            }
        }

        public bool IsOperationInProgress
        {
            get => _isOperationInProgress;
            set
            {
                if (_isOperationInProgress == value)
                    return;
                _isOperationInProgress = value;
                OnPropertyChanged();
            }
        }

        public bool IsFailed
        {
            get => _isFailed;
            set
            {
                if (_isFailed == value)
                    return;
                _isFailed = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ProgressForeground));
            }
        }

        /// <summary>
        /// Colour of the result text: gray while running (SetOperationProgressText), then green or
        /// red once FinishOp runs SetOperationFinishedText.
        /// </summary>
        public SolidColorBrush OperationResultForeground
        {
            get => _operationResultForeground;
            set
            {
                if (ReferenceEquals(_operationResultForeground, value))
                    return;
                _operationResultForeground = value;
                OnPropertyChanged();
            }
        }

        public DTWizardBase CurrentWizard => Wizard;

        public Visibility VisibilityLogListView
        {
            get { return _visibilityLogListView; }
            set
            {
                if (_visibilityLogListView == value)
                    return;
                _visibilityLogListView = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The three visibility properties are derived only from WizardType. Only WriteImageUSB and
        /// CreateRAMDisc swap the animated disc for their own fill graphic.
        /// </summary>
        public Visibility VisibilityAnimatedDisc
        {
            get
            {
                if (WizardType == ProjectType.WriteImageUSB || WizardType == ProjectType.CreateRAMDisc)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility VisibilityUsbFill
        {
            get
            {
                if (WizardType == ProjectType.WriteImageUSB)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility VisibilityRamFill
        {
            get
            {
                if (WizardType == ProjectType.CreateRAMDisc)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public string DiscTypeStr
        {
            get => _discTypeStr;
            set
            {
                if (_discTypeStr == value)
                    return;
                _discTypeStr = value;
                OnPropertyChanged(nameof(DiscTypeStr));
            }
        }

        public string DiscSizeStr
        {
            get => _discSizeStr;
            set
            {
                if (_discSizeStr == value)
                    return;
                _discSizeStr = value;
                OnPropertyChanged(nameof(DiscSizeStr));
            }
        }

        public LogTextItem SelectedLogItem
        {
            get => this._selectedLogItem;
            set
            {
                if (ReferenceEquals(_selectedLogItem, value))
                    return;
                this._selectedLogItem = value;
                OnPropertyChanged();
            }
        }

        public string WizardPageName
        {
            get => _wizardPageName;
            set
            {
                if (_wizardPageName == value)
                    return;
                _wizardPageName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Hides the base WizardType. Setting it stores an override, and reading falls back to the
        /// wizard's type while no override exists. The two-argument constructor uses this to show
        /// one wizard's page under a different operation type.
        /// </summary>
        public new ProjectType WizardType
        {
            get => this._wizardType ?? Wizard.WizardType;
            set
            {
                if (this._wizardType == value)
                    return;
                _wizardType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Empty until SetProgress has produced a non-zero estimate, so no "time left" label shows
        /// before progress passes 3%.
        /// </summary>
        public string TimeLeftStr
        {
            get
            {
                if (_leftSecs == 0)
                    return "";
                return DTLocalization.GetString(5288) + " " + TimeLeft;
            }
        }

        public string TimeLeft
        {
            get
            {
                if (_leftSecs == 0)
                    return "";
                return EngineHelper.FormatTime(_leftSecs);
            }
        }

        public string TimeElapsed => EngineHelper.FormatTime(_secondsCounter);

        public string TimeElapsedStr => DTLocalization.GetString(4385) + " " + TimeElapsed;

        /// <summary>
        /// Runs once a second on the dispatcher while _timer is running, from OnShowPage until
        /// FinishOp stops it. It only needs to refresh the elapsed-time label.
        /// </summary>
        private void OnTimer(object sender, EventArgs e)
        {
            _secondsCounter++;
            OnPropertyChanged(nameof(TimeElapsedStr));
        }

        /// <summary>
        /// Chains to the main constructor first, so the page is already reset before the type
        /// override is applied.
        /// </summary>
        public ProgressPageVM(DTWizardBase wizard, ProjectType projectType) : this(wizard)
        {
            this.WizardType = projectType;
        }

        /// <summary>
        /// When false, RefreshPage keeps the existing log lines instead of clearing them.
        /// </summary>
        public bool ClearLogOnRefresh = true;
        /// <summary>
        /// Starts as an empty string rather than null, so VisibilitySecondaryProgressBar is Visible
        /// for WriteImageUSB until something assigns null.
        /// </summary>
        private string progressFileText = "";

        public ProgressPageVM(DTWizardBase wizard) : base(wizard)
        {
            // The host is the application's main window, not the wizard window. Taskbar progress
            // and window flashing are therefore applied to the main window.
            _hostWindow = Application.Current.MainWindow;
            LogTextItems = new ObservableCollection<LogTextItem>();

            // Created here but started only in OnShowPage, so elapsed time counts from when the
            // operation page appears.
            _timer = new DispatcherTimer();
            _timer.Interval = new TimeSpan(0, 0, 1);
            _timer.Tick += OnTimer;

            // Any failure of the native theme query is swallowed, which leaves makeTaskBar false
            // and skips taskbar progress. Only a theme file name containing "aero.msstyles"
            // (compared in lower case) enables it.
            try
            {
                StringBuilder currentTheme = new StringBuilder(260);
                GetCurrentThemeName(currentTheme, 260, null, 0, null, 0);
                if (currentTheme.ToString().ToLower().Contains("aero.msstyles"))
                    makeTaskBar = true;
            }
            catch (Exception)
            {
            }

            // A new TaskbarItemInfo replaces whatever the main window had. Later code only touches
            // it through null checks, because it stays null when this branch is skipped.
            if (makeTaskBar && _hostWindow != null)
            {
                _hostWindow.TaskbarItemInfo = new TaskbarItemInfo();
            }

            // Resets all progress state so a freshly built page starts from zero with its buttons
            // refreshed.
            RefreshPage();
        }

        /// <summary>
        /// Switching indeterminate mode also changes whether ProgressText carries a percentage and
        /// whether the Previous button is shown, hence the extra notifications.
        /// </summary>
        public bool IsIndeterminate
        {
            get => bIndeterminate;
            set
            {
                bIndeterminate = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(PreviousButtonVisibility));
                OnPropertyChanged(nameof(ProgressPercentageEnabled));
            }
        }

        /// <summary>
        /// A percentage is shown only while the operation reports one.
        /// </summary>
        public bool ProgressPercentageEnabled => !IsIndeterminate;

        public Visibility VisibilityFinished => IsOperationFinished ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Returns the page to its not-started state. The cancel flag and log visibility are
        /// written to their fields directly, so no change notification is raised for them here.
        /// ProgressText itself is kept, and only its notification is raised. Called from the
        /// constructor, at the start of OnShowPage, and after a successful
        /// MoveNextPageCommandExecute.
        /// </summary>
        public void RefreshPage()
        {
            if (ClearLogOnRefresh) LogTextItems?.Clear();
            CurrentBufferStatusPos = 0;
            CurrentProgressPos = 0;
            _isCanceling = false;
            IsOperationFinished = false;
            IsOperationInProgress = false;
            IsFailed = false;
            IsIndeterminate = false;

            _secondsCounter = 0;
            _leftSecs = 0;
            _ticksCounter = 0;
            _visibilityLogListView = Visibility.Visible;
            this.FirstStepEnabled = false;

            // Clears any taskbar progress left from a previous run.
            if (_hostWindow?.TaskbarItemInfo != null)
            {
                _hostWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
            }

            // Explicit notifications cover values whose fields were written directly above, or
            // whose setters may not have fired because the value did not change.
            OnPropertyChanged(nameof(ProgressText));
            OnPropertyChanged(nameof(IsIndeterminate));
            OnPropertyChanged(nameof(TimeLeftStr));
            OnPropertyChanged(nameof(TimeElapsedStr));
            RefreshButtons();
        }

        /// <summary>
        /// Picks the final status text from the wizard type and outcome. In each type, cancellation
        /// wins over the result code, result 0 means success, and any other value means failure.
        /// For example, CopyDisc with result 5 and no cancel gets string 8667. Types without a case
        /// keep their previous text.
        /// </summary>
        private void SetOperationFinishedText(int result)
        {
            switch (this.WizardType)
            {
                case ProjectType.BurnImage:
                case ProjectType.BurnData:
                case ProjectType.BurnAudio:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(8677);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(8675);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(8676);
                    }
                    break;
                case ProjectType.CopyDisc:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(8668);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(8666);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(8667);
                    }
                    break;
                case ProjectType.EraseDisc:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(8671);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(8669);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(8670);
                    }
                    break;
                case ProjectType.CreateTrueCryptImage:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(8871);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(8869);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(8870);
                    }
                    break;
                case ProjectType.CreateVeraCryptImage:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(6687);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(6685);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(6686);
                    }
                    break;
                case ProjectType.CreateVHD:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(8662);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(8660);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(8661);
                    }
                    break;
                case ProjectType.Backup:
                case ProjectType.EditBackup:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(4249);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(4738);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(4737);
                    }
                    break;
                case ProjectType.CreateRAMDisc:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(8686);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(8684);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(8685);
                    }
                    break;
                case ProjectType.CreateAudioImage:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(9083);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(9081);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(9082);
                    }

                    break;
                case ProjectType.CreateDataImage:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(9080);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(9078);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(9079);
                    }

                    break;
                case ProjectType.GrabImage:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(8665);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(8663);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(8664);
                    }
                    break;
                case ProjectType.ConvertImage:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(8674);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(8672);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(8673);
                    }
                    break;
                case ProjectType.EditDataImage:
                case ProjectType.EditAudioImage:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(8680);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(8678);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(8679);
                    }
                    break;
                case ProjectType.WriteImageUSB:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(8683);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(8681);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(8682);
                    }
                    break;
                case ProjectType.WriteProtectedData:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(8854);
                    }
                    else if (result == 0)
                    {
                        // A protected-data write in USB mode reuses the same success string as
                        // WriteImageUSB.
                        ProtectedDataWizard proWizard = Wizard as ProtectedDataWizard;
                        if (proWizard != null && proWizard.IsUSBMode())
                        {
                            ProgressText = DTLocalization.GetString(8681);
                        }
                        else
                        {
                            ProgressText = DTLocalization.GetString(8852);
                        }
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(8853);
                    }
                    break;
                case ProjectType.WritableROM:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(8880);
                    }
                    else if (result == 0)
                    {
                        ProgressText = DTLocalization.GetString(8878);
                    }
                    else
                    {
                        ProgressText = DTLocalization.GetString(8879);
                    }
                    break;
                // ScanThisPC has no success text, so on success the running text stays in place.
                case ProjectType.ScanThisPC:
                    if (_isCanceling)
                    {
                        ProgressText = DTLocalization.GetString(4249);
                    }
                    else if (result != 0)
                    {
                        ProgressText = DTLocalization.GetString(4376);
                    }
                    break;
                // The text depends on the wizard's IsGrab flag. If the wizard is not a
                // GrabFormatUSBWizard, no text is set.
                case ProjectType.GrabFormatUSB:
                    GrabFormatUSBWizard grabWizard = Wizard as GrabFormatUSBWizard;
                    if (grabWizard != null)
                    {
                        if (grabWizard.IsGrab)
                        {
                            if (_isCanceling)
                            {
                                ProgressText = DTLocalization.GetString(6290);
                            }
                            else if (result == 0)
                            {
                                ProgressText = DTLocalization.GetString(6288);
                            }
                            else
                            {
                                ProgressText = DTLocalization.GetString(6289);
                            }
                        }
                        else
                        {
                            if (_isCanceling)
                            {
                                ProgressText = DTLocalization.GetString(6294);
                            }
                            else if (result == 0)
                            {
                                ProgressText = DTLocalization.GetString(6292);
                            }
                            else
                            {
                                ProgressText = DTLocalization.GetString(6293);
                            }
                        }
                    }
                    break;
            }

            // Cancellation and failure both give red, and success gives green. This mirrors the
            // three-way split used in the switch above.
            if (_isCanceling)
            {
                OperationResultForeground = new SolidColorBrush(Color.FromRgb(222, 22, 22));
            }
            else if (result == 0)
            {
                OperationResultForeground = new SolidColorBrush(Color.FromRgb(100, 182, 28));
            }
            else
            {
                OperationResultForeground = new SolidColorBrush(Color.FromRgb(222, 22, 22));
            }
        }

        /// <summary>
        /// Sets the running text for the current type and, for some types, hides the log list or
        /// switches to indeterminate mode. OnShowPage calls it before choosing the taskbar state,
        /// because that choice reads IsIndeterminate.
        /// </summary>
        private void SetOperationProgressText()
        {
            switch (WizardType)
            {
                // BurnImage keeps a text that already contains string 8610, which OnBurnMessage
                // sets. A later generic message re-running this method therefore does not
                // overwrite it.
                case ProjectType.BurnImage:
                    if (ProgressText == null || !ProgressText.Contains(DTLocalization.GetString(8610)))
                        ProgressText = DTLocalization.GetString(8603);
                    break;
                case ProjectType.CopyDisc:
                    ProgressText = DTLocalization.GetString(8604);
                    break;
                case ProjectType.EraseDisc:
                    ProgressText = DTLocalization.GetString(8605);
                    VisibilityLogListView = Visibility.Collapsed;
                    this.IsIndeterminate = true;
                    break;
                case ProjectType.CreateVHD:
                    ProgressText = DTLocalization.GetString(8600);
                    VisibilityLogListView = Visibility.Collapsed;
                    this.IsIndeterminate = false;
                    break;
                case ProjectType.CreateTrueCryptImage:
                    ProgressText = DTLocalization.GetString(8868);
                    VisibilityLogListView = Visibility.Collapsed;
                    break;
                case ProjectType.CreateVeraCryptImage:
                    ProgressText = DTLocalization.GetString(8868);
                    VisibilityLogListView = Visibility.Collapsed;
                    break;
                case ProjectType.CreateRAMDisc:
                    ProgressText = DTLocalization.GetString(8611);
                    VisibilityLogListView = Visibility.Collapsed;
                    this.IsIndeterminate = true;
                    break;
                case ProjectType.GrabImage:
                    ProgressText = DTLocalization.GetString(8601);
                    break;
                case ProjectType.BurnData:
                    ProgressText = DTLocalization.GetString(8606);
                    break;
                case ProjectType.BurnAudio:
                    ProgressText = DTLocalization.GetString(8607);
                    break;
                case ProjectType.ConvertImage:
                    ProgressText = DTLocalization.GetString(8602);
                    break;
                case ProjectType.CreateDataImage:
                case ProjectType.EditDataImage:
                    ProgressText = DTLocalization.GetString(9045);
                    VisibilityLogListView = Visibility.Collapsed;
                    break;
                case ProjectType.CreateAudioImage:
                case ProjectType.EditAudioImage:
                    ProgressText = DTLocalization.GetString(9046);
                    VisibilityLogListView = Visibility.Collapsed;
                    break;
                case ProjectType.WriteImageUSB:
                    ProgressText = DTLocalization.GetString(8612);
                    break;
                case ProjectType.WriteProtectedData:
                    ProgressText = DTLocalization.GetString(9047);
                    break;
                case ProjectType.WritableROM:
                    ProgressText = DTLocalization.GetString(8881);
                    VisibilityLogListView = Visibility.Collapsed;
                    break;
                case ProjectType.ScanThisPC:
                    ProgressText = DTLocalization.GetString(9040);
                    break;
                // Backup types set no text here and keep whatever text was already set.
                case ProjectType.Backup:
                case ProjectType.EditBackup:
                    VisibilityLogListView = Visibility.Collapsed;
                    break;
                case ProjectType.GrabFormatUSB:
                    GrabFormatUSBWizard grabWizard = Wizard as GrabFormatUSBWizard;
                    if (grabWizard != null)
                    {
                        ProgressText = grabWizard.IsGrab ? DTLocalization.GetString(6291) : DTLocalization.GetString(6295);
                    }
                    break;
            }

            // Appends "..." once so the ProgressText getter starts adding the percentage. The +=
            // reads the getter, but because the text does not yet end with "...", the getter
            // returns the raw text with no percentage. For example, stored text "Working" becomes
            // "Working...", and is then shown as "Working... 0%".
            if (_progressText != null && !_progressText.EndsWith("..."))
            {
                ProgressText += "...";
            }

            // Gray marks the text as in progress. SetOperationFinishedText later replaces it with
            // green or red.
            OperationResultForeground = new SolidColorBrush(Color.FromRgb(192, 192, 192));
        }

        /// <summary>
        /// Re-raises every button-related property after a state change. The base setters for
        /// button texts run in between so their translation ids are current.
        /// </summary>
        private void RefreshButtons()
        {
            OnPropertyChanged(nameof(ProgressText));
            OnPropertyChanged(nameof(NextIsEnabled));
            SetNextButtonText();
            OnPropertyChanged(nameof(NextButtonStyle));
            OnPropertyChanged(nameof(NextButtonVisibility));

            SetPreviousButtonText();
            OnPropertyChanged(nameof(PreviousButtonVisibility));

            SetMainWindowButtonText();
            OnPropertyChanged(nameof(MainWindowButtonVisibility));
            OnPropertyChanged(nameof(ReopenWizardButtonVisibility));
            OnPropertyChanged(nameof(SavePreferencesButtonVisibility));
        }

        /// <summary>
        /// Three paths. A page that should not be shown only applies defaults. A page reached
        /// without BaseApp.NextPressed (for example by returning to it) leaves the running state
        /// untouched. Otherwise a new run starts.
        /// </summary>
        public override void OnShowPage()
        {
            if (!IsShouldBeShown)
            {
                SetDefaultValues();
                base.OnShowPage();
                return;
            }

            if (!BaseApp.NextPressed)
                return;

            // The reset must come before IsOperationInProgress is set, because RefreshPage sets
            // that flag back to false.
            RefreshPage();
            IsOperationInProgress = true;

            SetProgressPageNameIco();
            SetOperationProgressText();
            if (_hostWindow.TaskbarItemInfo != null)
            {
                // These types always show an indeterminate taskbar bar, whatever IsIndeterminate
                // says. The Backup types never set IsIndeterminate, so they would otherwise show a
                // normal bar.
                if (IsIndeterminate || WizardType == ProjectType.Backup ||
                    WizardType == ProjectType.EditBackup || WizardType == ProjectType.EraseDisc ||
                    WizardType == ProjectType.CreateRAMDisc)
                {
                    _hostWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Indeterminate;
                }
                else
                {
                    _hostWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
                    _hostWindow.TaskbarItemInfo.ProgressValue = 0.00;
                }
            }

            _timer.Start();
            base.OnShowPage();
            // Operation-start notifications come after base.OnShowPage, so listeners see the page
            // already shown and the timer running.
            EventAggregator.FireWizardOperationStarted();
            SenderGoogleAnalytics.SendMessageEvent("Wizards", WizardType.ToString(), "Started");
        }

        public override void OnHidePage()
        {
            // A finished run's taskbar indicator is cleared when the user leaves the page. A
            // running one is kept.
            if (_hostWindow.TaskbarItemInfo != null && IsOperationFinished)
            {
                _hostWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
            }
            base.OnHidePage();
        }

        /// <summary>
        /// Returns false for the whole time an operation is running, so the page never closes
        /// mid-run. Closing succeeds only after FinishOp has cleared IsOperationInProgress. A
        /// silent request is refused without asking.
        /// </summary>
        public override bool CanClose(bool silent)
        {
            if (IsOperationInProgress)
            {
                if (silent)
                {
                    return false;
                }

                if (DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(4377),
                        MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return false;
                }

                // Checked again because the modal message box keeps the dispatcher running, and
                // FinishOp may have completed while the question was open. On confirmation the
                // cancel flag is set for the engine to poll, and a wait dialog is shown until
                // FinishOp closes it.
                if (IsOperationInProgress)
                {
                    this._isCanceling = true;
                    WaitDialog.ShowDialogStatic();
                }

                SenderGoogleAnalytics.SendMessageEvent("Wizards", WizardType.ToString(), "Canceled");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hidden is never set in this class, so the first branch can only apply if some other
        /// code sets it.
        /// </summary>
        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            if (_visibilityLogListView == Visibility.Hidden)
            {
                return IsOperationFinished;
            }

            // While running, Next is allowed unless a cancel is pending. Once finished, it is
            // always allowed.
            return !_isCanceling || IsOperationFinished;
        }

        /// <summary>
        /// Leaving forward is allowed only under the same rule as closing. When allowed, the page
        /// is reset so a later visit starts clean.
        /// </summary>
        public override bool MoveNextPageCommandExecute()
        {
            bool close = CanClose(false);
            if (close)
            {
                RefreshPage();
            }

            return close;
        }

        /// <summary>
        /// Going back is routed through CanClose, so during a run it asks to cancel and then stays
        /// on the page.
        /// </summary>
        public override bool MovePrevPageCommandExecute()
        {
            return CanClose(false);
        }

        public override Visibility NextButtonVisibility
        {
            get
            {
                if (IsOperationFinished)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public override Visibility PreviousButtonVisibility
        {
            get
            {
                // These types cannot step back at any time, and neither can WriteImageUSB while
                // indeterminate. For all other types, Previous is offered only while the operation
                // is not finished.
                if (WizardType == ProjectType.EraseDisc
                    || WizardType == ProjectType.CreateRAMDisc
                    || WizardType == ProjectType.WritableROM
                    || (IsIndeterminate && WizardType == ProjectType.WriteImageUSB))
                {
                    return Visibility.Collapsed;
                }

                if (!IsOperationFinished)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        protected override void SetPreviousButtonText()
        {
            _previousButtonText.TranslationId = 5005;
        }

        public override Visibility MainWindowButtonVisibility => Visibility.Collapsed;

        protected override void SetMainWindowButtonText()
        {
            _mainWindowButtonText.TranslationId = 8460;
        }

        public override Visibility ReopenWizardButtonVisibility
        {
            get
            {
                if (IsOperationFinished)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public override Visibility SavePreferencesButtonVisibility
        {
            get
            {
                // Shown while running, or after a successful finish, but only if the wizard has a
                // profile set. A failed or cancelled run hides it.
                if (((((IsOperationFinished && !IsFailed) || IsOperationInProgress) && CurrentWizard.IsSetProfile)))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public ObservableCollection<LogTextItem> LogCollection => LogTextItems;

        public int CurrentBufferStatusPos
        {
            get { return _currentBufferStatusPos; }
            set
            {
                if (_currentBufferStatusPos == value)
                    return;
                _currentBufferStatusPos = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Also notifies ProgressText, because the getter embeds this percentage.
        /// </summary>
        public int CurrentProgressPos 
        {
            get { return _currentProgressPos; }
            set
            {
                if (_currentProgressPos == value)
                    return;
                _currentProgressPos = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ProgressText));
            }
        }

        public int CurrentFileProgressPos
        {
            get { return currentFileProgress; }
            set
            {
                if (currentFileProgress == value)
                    return;
                currentFileProgress = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CurrentFileProgressPos));
            }
        }

        /// <summary>
        /// The getter adds the current percentage only when the stored text ends with "...", no
        /// cancel is pending, and the display is determinate. For example, "Working..." at 42 reads
        /// "Working... 42%", while a finished text such as a result message is returned as is.
        /// </summary>
        public string ProgressText
        {
            get
            {
                if (!_isCanceling && _progressText != null && _progressText.EndsWith("...")
                    &&  !IsIndeterminate)
                {
                    return _progressText + " " + string.Format("{0}%", CurrentProgressPos);
                }

                return _progressText;
            }
            set
            {
                if (_progressText == value)
                    return;
                _progressText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Green normally and red once IsFailed is set. A new brush is built on every read, and the
        /// IsFailed setter raises the notification.
        /// </summary>
        public System.Windows.Media.Brush ProgressForeground
        {
            get
            {
                if (_isFailed)
                {
                    return new SolidColorBrush(Color.FromRgb(222, 22, 22));
                }

                return new SolidColorBrush(Color.FromRgb(100, 182, 28));
            }
        }

        /// <summary>
        /// Also notifies VisibilitySecondaryProgressBar, which depends on whether this text is
        /// null.
        /// </summary>
        public string ProgressFileText
        {
            get { return progressFileText; }
            set
            {
                if (progressFileText == value)
                    return;
                progressFileText = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(VisibilitySecondaryProgressBar));
            }
        }

        public int Result
        {
            get { return _result; }
            set
            {
                if (_result == value)
                    return;
                _result = value;
                OnPropertyChanged();
            }
        }


        #region IMediaProcessLogHandler

        /// <summary>
        /// Polled by the engine. Returns 1 while a cancel is pending and 0 otherwise.
        /// </summary>
        public void GetIsCanceled(out int pbIsCanceled)
        {
            pbIsCanceled = Convert.ToInt32(_isCanceling);
        }

        /// <summary>
        /// Called from the engine's thread to ask for a password. The dialog runs asynchronously on
        /// the dispatcher, and the calling thread blocks on the event until the dialog closes. bRet
        /// is 1 with the entered password on OK, and 0 with an empty string otherwise. From the
        /// second prompt onward, an error box is shown first.
        /// </summary>
        public void OnMessageEdit(string Caption, string Label, out string Text, int TextSize, string ImageFile,
            int IsPassword, out int bRet)
        {
            AutoResetEvent _event = new AutoResetEvent(false);

            string pass = "";
            int res = 0;

            CurrDispatcher.BeginInvoke(new Action(() =>
            {
                if (_passAttempts != 0)
                    DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(1515), MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                TCDevicePasswordRequest pRequest = new TCDevicePasswordRequest();
                pRequest.Owner = _hostWindow;
                pRequest.ImagePath = DTLocalization.GetString(4198) + " \n" + ImageFile;
                pRequest.ShowDialog();
                if (pRequest.WindowResult == MessageBoxResult.OK)
                {
                    pass = pRequest.Password;
                    res = 1;
                }
                else
                {
                    res = 0;
                }

                _hostWindow.Focus();
                // Signals the waiting engine thread only after pass and res are assigned, so the
                // values it reads are final.
                _event.Set();
                _passAttempts++;
            }));

            _event.WaitOne();

            bRet = res;
            Text = pass;
        }

        /// <summary>
        /// Resets the prompt counter so a reopened wizard's first password request shows no error
        /// box.
        /// </summary>
        public override void OnReopen()
        {
            _passAttempts = 0;
            base.OnReopen();
        }

        /// <summary>
        /// Runs synchronously on the dispatcher. Empty messages are ignored; every other message is
        /// logged with the time. Two specific messages switch the display mode. String 4384 sets
        /// indeterminate mode with the same running text as EraseDisc. String 4448 sets determinate
        /// mode with its own running text. Any other message returns to determinate mode and
        /// re-applies the type's running text.
        /// </summary>
        public void OnBurnMessage(string Message, EngineLib.TMediaProcessLogMessageType MessageType)
        {
            CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                if (Message != "")
                {
                    LogTextItems.Add(new LogTextItem(Message, DateTime.Now.ToLongTimeString()));
                    if (Message == DTLocalization.GetString(4384))
                    {
                        if (_hostWindow.TaskbarItemInfo != null)
                        {
                            _hostWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Indeterminate;
                        }

                        this.ProgressText = DTLocalization.GetString(8605) + "...";
                        this.IsIndeterminate = true;
                    }
                    else if (Message == DTLocalization.GetString(4448))
                    {
                        if (_hostWindow.TaskbarItemInfo != null)
                        {
                            _hostWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
                        }

                        if (WizardType == ProjectType.BurnImage)
                            this.ProgressText = DTLocalization.GetString(8610) + "...";
                        else
                            this.ProgressText = DTLocalization.GetString(8609) + "...";
                    }
                    else
                    {
                        if (_hostWindow.TaskbarItemInfo != null)
                        {
                            _hostWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
                        }

                        this.IsIndeterminate = false;
                        SetOperationProgressText();
                    }
                }
            }));
        }

        /// <summary>
        /// The engine's type code is read by its hex digits. The last digit picks the buttons and
        /// the rest picks the icon. For example, 0x24 becomes "24", giving button 4 (YesNo) and
        /// icon "20" parsed as hex 32 (Question). The expected answer is OK for OK or OKCancel and
        /// Yes otherwise.
        /// </summary>
        public void OnMessageBox(string Message, int MessageType)
        {
            int idResult = 0;
            int mType =
                int.Parse(MessageType.ToString("X"), NumberStyles.Integer);
            MessageBoxButton button = (MessageBoxButton)(mType % 10);
            MessageBoxResult res = button == MessageBoxButton.OK || button == MessageBoxButton.OKCancel
                ? MessageBoxResult.OK
                : MessageBoxResult.Yes;
            MessageBoxImage image =
                (MessageBoxImage)int.Parse((mType - mType % 10).ToString(),
                    NumberStyles.HexNumber);
            CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                if (DTMessageBox.Show(Wizard.WizardWindow, Message, button, image) == res)
                {
                    idResult = (int)res;
                }
            }));

            // If the user picks the expected answer, the method throws a COMException whose error
            // code is that answer's value: 1 for OK or 6 for Yes. COM interop returns it to the
            // native caller as the call's result. Any other answer returns normally.
            if (idResult == (int)res)
                throw new COMException("", idResult);
        }

        public void OnSetBuferStatus(int nPercent)
        {
            CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                CurrentBufferStatusPos = nPercent;
            }));
        }

        /// <summary>
        /// Converts a per-stage percentage into an overall one. The first term uses integer
        /// division, and the fractional part from nPercent is truncated. For example, stage 2 of 4
        /// at 50% gives 100*1/4 = 25, plus 12.5, so pos is 37. With zero stages the position stays
        /// 0.
        /// </summary>
        void SetProgress(double nPercent)
        {
            int pos = 0;
            if (m_nMaxStages != 0)
            {
                pos = (int)(0 + 100 * (m_nStage - 1) / m_nMaxStages +
                            nPercent / m_nMaxStages);
                // The start tick is taken on the first call after a reset, and again whenever
                // progress is back at 0, so the estimate measures from when progress actually
                // began.
                if (_ticksCounter == 0 || pos == 0)
                    _ticksCounter = Environment.TickCount;
                // Waits for more than 3% before estimating, to avoid wild early figures. Remaining
                // time is elapsed*100/pos minus elapsed. For example, 30 s elapsed at 25% gives
                // 120 - 30 = 90 s left.
                if (pos > 3)
                {
                    _leftSecs = (Environment.TickCount - _ticksCounter) / AwaitStep;
                    _leftSecs = ((_leftSecs * 100) / pos) - _leftSecs;
                    OnPropertyChanged(nameof(TimeLeftStr));
                }
            }

            CurrentProgressPos = pos;
            if (_hostWindow.TaskbarItemInfo != null)
            {
                // The taskbar expects a fraction, so 37 becomes 0.37.
                _hostWindow.TaskbarItemInfo.ProgressValue = pos / 100.0;
            }
        }

        /// <summary>
        /// Engine entry point for progress. It is marshalled synchronously so SetProgress always
        /// runs on the UI thread.
        /// </summary>
        public void OnSetProgress(double nPercent)
        {
            CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                SetProgress(nPercent);
            }));
        }

        /// <summary>
        /// The stage setters and getters are plain field accesses on the calling thread.
        /// SetProgress reads these fields the next time it runs.
        /// </summary>
        public void SetMaxStages(int nMaxStages)
        {
            m_nMaxStages = nMaxStages;
        }

        public void SetCurrentStage(int nStage)
        {
            m_nStage = nStage;
        }

        public void GetMaxStages(out int pnMaxStages)
        {
            pnMaxStages = m_nMaxStages;
        }

        public void GetCurrentStage(out int pnStage)
        {
            pnStage = m_nStage;
        }

        /// <summary>
        /// Completes a run on the UI thread. Forcing a single stage makes SetProgress(100) land
        /// exactly on 100%. The wait dialog from a cancel is closed, the run is marked as finished,
        /// per-type finished events are raised, the outcome is written to the log, the text and
        /// colours are set, and navigation is re-enabled.
        /// </summary>
        private void FinishOp(int result)
        {
            SetCurrentStage(1);
            SetMaxStages(1);
            SetProgress(100);
            WaitDialog.TryCloseWaitDialog();

            IsOperationFinished = true;
            IsOperationInProgress = false;
            // A cancelled run counts as failed even if the engine reported 0.
            bool isFailed = (_isCanceling || result != 0);

            if (this.WizardType == ProjectType.ConvertImage)
            {
                // The stage was set to 1 just above, so this call always receives 1.
                EventAggregator.FireConvertFinished(isFailed, m_nStage);
            }

            if (this.WizardType == ProjectType.GrabImage)
            {
                EventAggregator.FireMakeDiscImageFinished(Wizard, isFailed, result);
            }

            if (this.WizardType == ProjectType.CreateVHD)
            {
                EventAggregator.FireCreateVHDFinished(Wizard, isFailed, result);
            }

            if (this.WizardType == ProjectType.CreateTrueCryptImage ||
                this.WizardType == ProjectType.CreateVeraCryptImage)
            {
                EventAggregator.FireCreateTrueCryptFinished(Wizard, isFailed, result);
            }

            if (this.WizardType == ProjectType.BurnData)
            {
                EventAggregator.FireBurnDataFinished(Wizard, isFailed, result);
            }

            if (this.WizardType == ProjectType.BurnAudio)
            {
                EventAggregator.FireBurnAudioFinished(Wizard, isFailed, result);
            }

            if (this.WizardType == ProjectType.EditDataImage)
            {
                EventAggregator.FireEditDataImageFinished(Wizard, isFailed, result);
            }

            if (this.WizardType == ProjectType.CreateDataImage)
            {
                EventAggregator.FireCreateDataImageFinished(Wizard, isFailed, result);
            }

            if (this.WizardType == ProjectType.EditAudioImage)
            {
                EventAggregator.FireEditAudioImageFinished(Wizard, isFailed, result);
            }

            if (this.WizardType == ProjectType.CreateAudioImage)
            {
                EventAggregator.FireCreateAudioImageFinished(Wizard, isFailed, result);
            }

            if (this.WizardType == ProjectType.WriteProtectedData)
            {
                EventAggregator.FireWriteProtectedDataFinished(Wizard, isFailed, result);
            }

            if (this.WizardType == ProjectType.WritableROM)
            {
                EventAggregator.FireWritableRomCreationFinished(Wizard, isFailed, result);
            }

            // The generic finished event fires for every type, after any type-specific one. Result
            // is published before the adjustment below.
            EventAggregator.FireWizardOperationFinished(this.WizardType, isFailed, result);
            Result = result;

            _timer.Stop();
            discAnimated?.Stop();
            ramAnimated?.Stop();

            // The title is saved here and restored after the finishing steps, leaving the main
            // window with the same title it had before.
            string currentTitle = _hostWindow.Title;
            _hostWindow.FlashWindow(5);
            // An indeterminate run has no real percentage, so it is forced to a full determinate
            // bar before the outcome is shown.
            if (IsIndeterminate)
            {
                IsIndeterminate = false;
                CurrentProgressPos = 100;

                if (_hostWindow.TaskbarItemInfo != null)
                {
                    _hostWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
                    _hostWindow.TaskbarItemInfo.ProgressValue = 1.0;
                }
            }

            // A failure, or a log whose last entry is string 4410 (when more than one entry
            // exists), forces the result to 1. This updates both the Result property and the local
            // value used by the rest of this method.
            if (isFailed || (LogTextItems.Count > 1 &&
                                 LogTextItems.ElementAt(LogTextItems.Count - 1).logText ==
                                 DTLocalization.GetString(4410)))
            {
                Result = result = 1;
            }

            if (result == 0)
            {
                if (_hostWindow.TaskbarItemInfo != null)
                {
                    _hostWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
                    _hostWindow.TaskbarItemInfo.ProgressValue = 1.0;
                }

                // ScanThisPC gets no closing success line in the log.
                if (WizardType != ProjectType.ScanThisPC)
                {
                    LogTextItems.Add(new LogTextItem(DTLocalization.GetString(4375), DateTime.Now.ToLongTimeString()));
                }

                OnPropertyChanged(nameof(ProgressText));
                OnPropertyChanged(nameof(VisibilityFinished));
                // Setting 100 again re-raises ProgressText through the setter only if the value
                // changed. The explicit notification above covers the case where it did not.
                CurrentProgressPos = 100;

                if (_hostWindow.TaskbarItemInfo != null)
                {
                    _hostWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
                    _hostWindow.TaskbarItemInfo.ProgressValue = 1.0;
                }
                SenderGoogleAnalytics.SendMessageEvent("Wizards", WizardType.ToString(), "Success");
            }
            else
            {
                if (_hostWindow.TaskbarItemInfo != null)
                {
                    _hostWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Error;
                }

                // The closing log line differs between a user cancel and an engine failure. Only a
                // real failure is reported as "Failed".
                if (_isCanceling)
                {
                    LogTextItems.Add(new LogTextItem(DTLocalization.GetString(4249), DateTime.Now.ToLongTimeString()));
                }
                else
                {
                    LogTextItems.Add(new LogTextItem(DTLocalization.GetString(4426), DateTime.Now.ToLongTimeString()));
                }

                OnPropertyChanged(nameof(ProgressText));
                this.IsFailed = true;
                if (!_isCanceling)
                {
                    SenderGoogleAnalytics.SendMessageEvent("Wizards", WizardType.ToString(), "Failed");
                }
            }

            // Runs after the result may have been forced to 1, so the final text and colour match
            // the adjusted outcome.
            SetOperationFinishedText(result);
            _hostWindow.Title = currentTitle;
            this.FirstStepEnabled = true;
            this.CloseEnabled = true;
            RefreshButtons();
        }

        /// <summary>
        /// Synchronous variant. The engine thread waits until FinishOp has finished on the
        /// dispatcher.
        /// </summary>
        public void OnFinish(int result)
        {
            // CurrDispatcher is used here, while OnActionFinished posts through
            // Application.Current.Dispatcher without waiting.
            CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                FinishOp(result);
            }));
        }

        #endregion

        /// <summary>
        /// Shown only for WriteImageUSB while a current-file text exists. Because that text starts
        /// as an empty string, it shows unless null is assigned.
        /// </summary>
        public Visibility VisibilitySecondaryProgressBar
        {
            get
            {
                if (WizardType == ProjectType.WriteImageUSB && ProgressFileText != null)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        #region IProgressEvents
        /// <summary>
        /// Sets the file text on the calling thread without dispatcher marshalling, unlike most
        /// handlers in this class.
        /// </summary>
        public void OnSetLogEvent(string bsLogCurrentFile)
        {
            ProgressFileText = bsLogCurrentFile;
        }

        /// <summary>
        /// Sector position as a whole percentage, computed in double and truncated. For example,
        /// 250 of 1000 sectors gives 25. This also runs on the calling thread.
        /// </summary>
        public void OnProgress(long nCurrentSector, long nTotalPos)
        {
            CurrentFileProgressPos = (int) (((double)nCurrentSector * 100) / nTotalPos);
        }

        /// <summary>
        /// Same cancel poll as GetIsCanceled, exposed through the progress-events interface.
        /// </summary>
        public void OnCheckCancel(out int pbIsCanceled)
        {
            pbIsCanceled = Convert.ToInt32(_isCanceling);
        }

        public Dictionary<string, string> OperationDescriptionDictionary
        {
            get { return _operationDescriptionDictionary; }
            set
            {
                if (ReferenceEquals(_operationDescriptionDictionary, value))
                    return;
                _operationDescriptionDictionary = value;
                OnPropertyChanged(nameof(OperationDescriptionDictionary));
            }
        }

        /// <summary>
        /// Asynchronous variant. The call returns at once and FinishOp runs later on the
        /// application dispatcher.
        /// </summary>
        public void OnActionFinished(int result)
        {
            Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                FinishOp(result);
            }));
        }

        /// <summary>
        /// Reports the cancel flag first, then applies the progress synchronously on the
        /// dispatcher, so one call both polls for a cancel and updates the bar.
        /// </summary>
        public void OnActionProcess(int percents, out int isCanceling)
        {
            if (_isCanceling)
            {
                isCanceling = 1;
            }
            else
            {
                isCanceling = 0;
            }

            CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                SetProgress(percents);
            }));
        }

        #endregion

        /// <summary>
        /// Sets the page title for the current type. Types without a case (for example the Backup
        /// types and ScanThisPC) keep their previous title.
        /// </summary>
        public void SetProgressPageNameIco()
        {
            switch (WizardType)
            {
                case ProjectType.BurnImage:
                    WizardPageName = DTLocalization.GetString(8642);
                    break;
                case ProjectType.GrabImage:
                    WizardPageName = DTLocalization.GetString(8640);
                    break;
                case ProjectType.CopyDisc:
                    WizardPageName = DTLocalization.GetString(8643);
                    break;
                case ProjectType.EraseDisc:
                    WizardPageName = DTLocalization.GetString(8644);
                    break;
                case ProjectType.CreateVHD:
                    WizardPageName = DTLocalization.GetString(8445);
                    break;
                case ProjectType.CreateTrueCryptImage:
                    WizardPageName = DTLocalization.GetString(8862);
                    break;
                case ProjectType.CreateVeraCryptImage:
                    WizardPageName = DTLocalization.GetString(6690);
                    break;
                case ProjectType.ConvertImage:
                    WizardPageName = DTLocalization.GetString(8641);
                    break;
                case ProjectType.BurnData:
                    WizardPageName = DTLocalization.GetString(8466);
                    break;
                case ProjectType.BurnAudio:
                    WizardPageName = DTLocalization.GetString(8469);
                    break;
                case ProjectType.CreateDataImage:
                case ProjectType.CreateAudioImage:
                    WizardPageName = DTLocalization.GetString(8472);
                    break;
                case ProjectType.CreateRAMDisc:
                    WizardPageName = DTLocalization.GetString(8740);
                    break;
                case ProjectType.WriteImageUSB:
                    WizardPageName = DTLocalization.GetString(8477);
                    break;
                case ProjectType.WriteProtectedData:
                    WizardPageName = DTLocalization.GetString(8850);
                    break;
                case ProjectType.WritableROM:
                    WizardPageName = DTLocalization.GetString(8876);
                    break;
            }
        }

        /// <summary>
        /// Polls once per AwaitStep (one second) until FinishOp sets IsOperationFinished. It
        /// therefore completes up to a second after the finish, and never completes if the run does
        /// not finish.
        /// </summary>
        public async Task WaitForFinished()
        {
            while (!IsOperationFinished)
                await Task.Delay(AwaitStep);
        }
    }
}
