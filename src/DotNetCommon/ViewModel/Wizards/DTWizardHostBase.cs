/*
 * Keeps one wizard per project type in a lazily built dictionary and tracks which one is current,
 * the one the wizard panel shows. Most Create methods fetch or build the wizard for their type,
 * show a localized refusal when CanClose is false, and otherwise make it current, set its first
 * page, raise the show-panel event and call OnOpenWizard. ActivateWizard differs: it destroys the
 * previous current wizard first. Panel show and hide, wizard closing, update notices and erase
 * completion arrive through EventAggregator handlers set up in the constructor. A quick erase can
 * also be started from a burn wizard's device page, and RequestClose refuses while it runs or
 * while any wizard cannot close.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using EngineLib;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DotNetCommon.ViewModel.Wizards
{
    public abstract class DTWizardHostBase : JalraLia.NET.Common.Utils.Clases.NotifyPropertyChangedObject
    {
        /// <summary>
        /// Right margin of the help command: 20 while no update is available, 51 while one is, as
        /// HelpCommandMargin chooses.
        /// </summary>
        private static Thickness MIN_MARGIN = new Thickness(5, 5, 20, 0);
        private static Thickness MAX_MARGIN = new Thickness(5, 5, 51, 0);
        /// <summary>
        /// Filled by the derived CreateWizards on the first read of Wizards; holds at most one
        /// wizard per ProjectType. RequestClose reads this field directly, so it does not trigger
        /// that creation.
        /// </summary>
        protected Dictionary<ProjectType, DTWizardBase> _wizards;
        private DTWizardBase _currentWizard;
        /// <summary>
        /// Progress model of the quick erase started from a burn wizard's device page. It is
        /// replaced on each Erase and read by TrayToolTipText while IsEraseInProgress is true.
        /// </summary>
        protected ProgressPageVM eraseProgressPageVM;
        private bool _isEraseInProgress;
        private RelayCommand _erase;

        protected abstract bool CreateWizard(ProjectType projectType, out DTWizardBase wizard);

        protected abstract void CreateWizards();

        public Dictionary<ProjectType, DTWizardBase> Wizards
        {
            get
            {
                // CreateWizards must assign _wizards; otherwise this getter returns null and every
                // caller that indexes Wizards fails.
                if (_wizards == null)
                    CreateWizards();
                return _wizards;
            }
        }

        public DTWizardBase CurrentWizard
        {
            get => _currentWizard;

            set
            {
                // Assigning the same wizard again raises nothing, which is why ActivateWizard
                // fires WizardChanged itself in that case.
                if (value == _currentWizard)
                    return;
                _currentWizard = value;
                if (_currentWizard != null)
                {
                    // Only a non-null wizard is marked active and announced by its type name.
                    // Clearing to null leaves the old wizard's flag as it was, so
                    // OnHideWizardPanel resets that flag before clearing.
                    _currentWizard.IsCurrentWizardActive = true;
                    EventAggregator.FireWizardChanged(_currentWizard.WizardType.ToString());

                    if (_currentWizard == null)
                        _currentWizard = value;
                }

                // VisibilityWizardPanel is not raised here; the show and hide panel handlers
                // refresh it.
                OnPropertyChanged(() => CurrentWizard);
            }
        }

        public Thickness HelpCommandMargin => !BaseApp.IsUpdateAvailable() ? MIN_MARGIN : MAX_MARGIN;

        /// <summary>
        /// The main window's update button shows while this is true; it is raised together with
        /// HelpCommandMargin.
        /// </summary>
        public bool IsUpdateAvailable => BaseApp.IsUpdateAvailable();

        public bool IsEraseInProgress
        {
            get => _isEraseInProgress;

            set
            {
                if (_isEraseInProgress == value)
                    return;
                _isEraseInProgress = value;
                OnPropertyChanged(() => IsEraseInProgress);
                // TrayToolTipText depends on this flag, so it is raised as well.
                OnPropertyChanged(() => TrayToolTipText);
            }
        }

        /// <summary>
        /// The command is created on first use and then reused. It can run only where
        /// EraseCanExecute allows it.
        /// </summary>
        public ICommand EraseCommand => _erase ?? (_erase = new RelayCommand(() => Erase(), () => EraseCanExecute()));

        private void Erase()
        {
            // The cast holds when the command runs through EraseCanExecute, which requires the
            // current page's model to be a DeviceInfo.
            DeviceInfo selectedItem = (DeviceInfo)CurrentWizard.CurrentPage.Model;
            // Only rewritable discs are erased; any other disc gets a message and nothing starts.
            if (!EngineHelper.IsRWDisc(selectedItem.CurrentDiskType))
            {
                DTMessageBox.Show(DTLocalization.GetString(8731), MessageBoxButton.OK);
            }
            else
            {
                // Any answer other than Yes returns with no state changed.
                if (DTMessageBox.Show(Application.Current.MainWindow, DTLocalization.GetString(4379), null, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    return;
                // A fresh progress model for each erase. It must be assigned before
                // IsEraseInProgress turns true, because that setter raises TrayToolTipText, which
                // reads it.
                eraseProgressPageVM = new ProgressPageVM(CurrentWizard, ProjectType.EraseDisc);
                // The progress text reaches the main window through TrayToolTipText.
                eraseProgressPageVM.PropertyChanged += (s, a) =>
                {
                    if (a.PropertyName == nameof(ProgressPageVM.ProgressText))
                        OnPropertyChanged(() => TrayToolTipText);
                };
                // Set before the erase starts. The flag is cleared only by the EraseDisc finished
                // handler in the constructor, so RequestClose refuses until then.
                IsEraseInProgress = true;
                IMediaManager mediaManager = EngineHelper.DaemonEngine.GetMediaManager();
                IEraseParameters parameters;
                mediaManager.CreateEraseParameters(out parameters);
                parameters.SetDevice(selectedItem.CurrentPhysicalDevice.Value);
                // A quick erase reporting to eraseProgressPageVM as its log handler; unlike
                // EraseDiscWizard, no speed is set here.
                parameters.SetAsynchronous(1);
                parameters.SetEraseType(EraseDiskType.edQuick);
                parameters.SetLogHandler(eraseProgressPageVM);
                mediaManager.Erase(parameters);
                EventAggregator.FireWizardOperationStarted();
            }
        }

        /// <summary>
        /// Quick erase belongs to the device pages of the disc-burn wizards, and needs their
        /// licence feature as EraseDiscWizard does.
        /// </summary>
        private bool EraseCanExecute() =>
            CurrentWizard != null && CurrentWizard.CurrentPage?.Model is DeviceInfo && CurrentWizard.IsWizardUnlocked &&
            (CurrentWizard.WizardType == ProjectType.BurnImage || CurrentWizard.WizardType == ProjectType.BurnData ||
             CurrentWizard.WizardType == ProjectType.BurnAudio);

        /// <summary>
        /// The wizard panel shows while a wizard is current.
        /// </summary>
        public Visibility VisibilityWizardPanel => _currentWizard != null ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// While a quick erase runs, its progress text; the main window shows it.
        /// </summary>
        public string TrayToolTipText => IsEraseInProgress ? eraseProgressPageVM.ProgressText : string.Empty;

        /// <summary>
        /// The handlers are attached to static EventAggregator events, so panel, close, update and
        /// erase-finished notices raised anywhere reach this host.
        /// </summary>
        public DTWizardHostBase()
        {
            EventAggregator.OnHideWizardPanel += OnHideWizardPanel;
            EventAggregator.OnShowWizardPanel += OnShowWizardPanel;
            EventAggregator.OnWizardClosed += EventAggregator_OnWizardClosed;
            EventAggregator.OnUpdateIsAvailable += (() =>
            {
                // An update notice changes both the margin and the update button's visibility, so
                // both are raised.
                OnPropertyChanged("HelpCommandMargin");
                OnPropertyChanged("IsUpdateAvailable");
            });
            // The quick erase's progress page reports its end as an erase operation.
            EventAggregator.OnWizardOperationFinished += (projectType, isCanceling, result) =>
            {
                if (projectType == ProjectType.EraseDisc)
                    IsEraseInProgress = false;
            };
        }

        private void EventAggregator_OnWizardClosed(string wizardProjectType)
        {
            try
            {
                // Maps the string back to a ProjectType by matching each enum value's name; for
                // example "BurnData" gives ProjectType.BurnData. An unknown name, or a type with
                // no wizard, ends the handler with nothing destroyed. Any exception thrown here is
                // caught and dropped.
                ProjectType result = ProjectType.BurnImage;
                bool convertSucces = false;
                foreach (ProjectType type in Enum.GetValues(typeof (ProjectType)))
                {
                    if (type.ToString() != wizardProjectType)
                        continue;
                    result = type;
                    convertSucces = true;
                    break;
                }

                if (!convertSucces || !Wizards.ContainsKey(result))
                    return;
                DestroyWizard(Wizards[result]);
            }
            catch (Exception)
            {
            }
        }

        public void DestroyWizard(DTWizardBase wizard)
        {
            try
            {
                // Destroys the dictionary's entry for the wizard's type, which may be a different
                // instance from the one passed. If that type has no entry, the indexer throws, the
                // catch swallows it, and nothing is removed or cleared.
                Wizards[wizard.WizardType].Destroy();
                Wizards.Remove(wizard.WizardType);
                // CurrentWizard is cleared only when it is the very wizard passed in.
                if (CurrentWizard != wizard)
                    return;
                CurrentWizard = null;
            }
            catch (Exception)
            {
            }
        }

        private void OnShowWizardPanel()
        {
            if (_currentWizard != null)
                _currentWizard.IsCurrentWizardActive = true;
            // Showing the panel marks the current wizard active again. Visibility is refreshed
            // here because the CurrentWizard setter does not raise it.
            OnPropertyChanged(() => VisibilityWizardPanel);
        }

        private void OnHideWizardPanel(DTWizardBase wizard)
        {
            // The wizard argument is not used. Whatever wizard is current is marked inactive
            // before CurrentWizard is cleared, since the setter leaves the flag alone for null.
            if (_currentWizard != null)
                _currentWizard.IsCurrentWizardActive = false;
            CurrentWizard = null;
            OnPropertyChanged(() => VisibilityWizardPanel);
        }

        public bool ActivateWizard(ProjectType projectType)
        {
            DTWizardBase wizard;
            // An existing wizard is reused as is, and only a newly created one gets OnOpenWizard
            // here. A false result from CreateWizard returns false and changes nothing.
            if (!Wizards.TryGetValue(projectType, out wizard))
            {
                if (!CreateWizard(projectType, out wizard))
                    return false;
                wizard.OnOpenWizard();
            }
            ActivateWizard(wizard);

            return true;
        }

        public void DestroyCurrentWizard()
        {
            if (CurrentWizard == null)
                return;
            DestroyWizard(CurrentWizard);
        }

        public void ActivateWizard(DTWizardBase wizard)
        {
            // For the wizard that is already current, the setter would raise nothing, so the else
            // branch fires WizardChanged again; either way the panel is asked to show.
            if (CurrentWizard != wizard)
            {
                // Switching destroys the previous current wizard and drops it from Wizards, so
                // along this path only the active wizard survives. The new wizard is stored under
                // its type whether or not it was there.
                DestroyCurrentWizard();
                Wizards[wizard.WizardType] = wizard;
                CurrentWizard = wizard;
                // A wizard that has never shown a page starts on Pages[0].
                if (CurrentWizard.CurrentPage == null)
                    CurrentWizard.CurrentPage = CurrentWizard.Pages[0];
            }
            else
                EventAggregator.FireWizardChanged(CurrentWizard.WizardType.ToString());

            EventAggregator.FireShowWizardPanel();
        }

        public void CreateBurnWizard(string imagePath)
        {
            // Unlike ActivateWizard, the Create methods make the wizard current without destroying
            // the previous one, which stays in Wizards.
            DTWizardBase wizard = GetCurrentOrCreateNewWizard(ProjectType.BurnImage);

            // When CanClose is false, the wizard is left as it is and localized text 8825 is shown
            // with its {0} placeholder filled by text 8054.
            if (wizard.CanClose())
            {
                // Recorded before the assignment. A wizard that was already current may already
                // have its first view loaded, so the path is set directly at the end instead of
                // waiting for Loaded; that direct assignment runs even with an empty path.
                bool wasCurrentWizard = CurrentWizard == wizard;
                CurrentWizard = wizard;
                CurrentWizard.OnOpenWizard();
                CurrentWizard.CurrentPage = (CurrentWizard.FirstPage);
                // Sets the path once the first page's view loads; on this route an empty or null
                // path leaves the page's value alone.
                CurrentWizard.FirstPage.View.Loaded += (s, e) =>
                {
                    if (!string.IsNullOrEmpty(imagePath))
                        ((BurnImageVM)CurrentWizard.FirstPage.Model).ImagePath = imagePath;
                };

                EventAggregator.FireShowWizardPanel();
                CurrentWizard.OnOpenWizard();
                if (wasCurrentWizard == true)
                {
                    ((BurnImageVM)CurrentWizard.FirstPage.Model).ImagePath = imagePath;
                }
            }
            else
            {
                DTMessageBox.Show(DTLocalization.GetString(8825).Replace("{0}", DTLocalization.GetString(8054)), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// strId picks the text inserted into message 8825 when the wizard cannot close. The
        /// one-line wrappers below differ only in project type and this id.
        /// </summary>
        private void CreateDefaultWizard(ProjectType projectType, int strId)
        {
            DTWizardBase wizard = GetCurrentOrCreateNewWizard(projectType);

            if (wizard.CanClose())
            {
                CurrentWizard = wizard;
                CurrentWizard.CurrentPage = CurrentWizard.FirstPage;

                EventAggregator.FireShowWizardPanel();
                CurrentWizard.OnOpenWizard();
            }
            else
            {
                DTMessageBox.Show(DTLocalization.GetString(8825).Replace("{0}", DTLocalization.GetString(strId)), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        public void CreateAddDriveWizard() => CreateDefaultWizard(ProjectType.AddDrive, 8054);

        public void CreateBurnDataWizard() => CreateDefaultWizard(ProjectType.BurnData, 8054);

        public void CreateBurnAudioDiscWizard() => CreateDefaultWizard(ProjectType.BurnAudio, 8054);

        public void CreateCopyDiskWizard() => CreateDefaultWizard(ProjectType.CopyDisc, 8054);

        public void CreateEraseDiskWizard() => CreateDefaultWizard(ProjectType.EraseDisc, 8054);

        public void CreateWritableCDWizard() => CreateDefaultWizard(ProjectType.WritableROM, 8868);

        public void CreateAudioImageWizard() => CreateDefaultWizard(ProjectType.CreateAudioImage, 8868);

        public void CreateVHDWizard() => CreateDefaultWizard(ProjectType.CreateVHD, 8868);

        public void CreateTrueCryptWizard() => CreateDefaultWizard(ProjectType.CreateTrueCryptImage, 8868);

        public void CreateVeraCryptWizard() => CreateDefaultWizard(ProjectType.CreateVeraCryptImage, 8868);

        public void CreateScanThisPCWizard() => CreateDefaultWizard(ProjectType.ScanThisPC, 9040);

        public void CreateRamWizard() => CreateDefaultWizard(ProjectType.CreateRAMDisc, 8868);

        public void CreateGrabOrFormatUSBWizard() => CreateDefaultWizard(ProjectType.GrabFormatUSB, 8868);

        public void CreateProtectUSBWizard() => CreateDefaultWizard(ProjectType.WriteProtectedData, 8868);

        public void CreateConvertWizard(StringCollection imagesPath)
        {
            DTWizardBase wizard = GetCurrentOrCreateNewWizard(ProjectType.ConvertImage);

            if (wizard.CanClose())
            {
                CurrentWizard = wizard;
                CurrentWizard.OnOpenWizard();
                // The first page is made current and its source list is cleared, so sources from
                // an earlier use do not remain when the new paths are fed in.
                CurrentWizard.CurrentPage = CurrentWizard.FirstPage;
                ((ConverterParamsVM)CurrentWizard.FirstPage.Model).SourceItemsCollection.Clear();

                EventAggregator.FireShowWizardPanel();
                CurrentWizard.OnOpenWizard();
                // Each path is assigned to ImagePath in turn; an empty collection leaves the
                // cleared list empty.
                if (imagesPath.Count > 0)
                {
                    foreach (string path in imagesPath)
                    {
                        ((ConverterParamsVM)CurrentWizard.FirstPage.Model).ImagePath = path;
                    }
                }
            }
            else
                DTMessageBox.Show(DTLocalization.GetString(8825).Replace("{0}", DTLocalization.GetString(8602)), MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public void CreateGrabDiskWizard(string letter)
        {
            DTWizardBase wizard = GetCurrentOrCreateNewWizard(ProjectType.GrabImage);

            if (wizard.CanClose())
            {
                CurrentWizard = wizard;
                // The as-cast gives the grabber's view model for the optional drive letter. The
                // letter is applied only when one is given, and only after the first page is set.
                MakeDiscImageWizard grabberWizard = CurrentWizard as MakeDiscImageWizard;
                CurrentWizard.CurrentPage = CurrentWizard.FirstPage;
                if (!string.IsNullOrEmpty(letter))
                {
                    grabberWizard.MakeDiscImageVm.SetInitialDeviceLetter(letter);
                }
                EventAggregator.FireShowWizardPanel();
                CurrentWizard.OnOpenWizard();
            }
            else
                DTMessageBox.Show(DTLocalization.GetString(8825).Replace("{0}", DTLocalization.GetString(8868)), MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public void CreateCreateImageWizard(StringCollection imagesPath)
        {
            DTWizardBase wizard = GetCurrentOrCreateNewWizard(ProjectType.CreateDataImage);

            if (wizard.CanClose())
            {
                // Activation by type looks the wizard up again, destroys any different current
                // wizard and shows the panel; the page is then reset to the first page.
                ActivateWizard(ProjectType.CreateDataImage);

                EventAggregator.FireShowWizardPanel();
                CurrentWizard.OnOpenWizard();
                CurrentWizard.CurrentPage = CurrentWizard.FirstPage;

                // The type check guards the cast. OnShowPage is called on the current page's model
                // after the files are added.
                if (wizard is CreateDataImageWizard)
                {
                    (CurrentWizard as CreateDataImageWizard).WriteDataProjectVM.AddFiles(imagesPath);
                }

                CurrentWizard.CurrentPage.Model.OnShowPage();
            }
            else
            {
                DTMessageBox.Show(DTLocalization.GetString(8825).Replace("{0}", DTLocalization.GetString(8868)), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Returns null when no wizard of that type exists; nothing is created.
        /// </summary>
        protected DTWizardBase GetCurrentWizard(ProjectType projectType) => Wizards.ContainsKey(projectType) ? Wizards[projectType] : null;

        protected DTWizardBase GetCurrentOrCreateNewWizard(ProjectType projectType)
        {
            // An existing wizard is returned as is. Otherwise CreateWizard's result flag is
            // ignored, and whatever it put in wizard is returned without being stored here.
            if (Wizards.ContainsKey(projectType))
                return Wizards[projectType];

            CreateWizard(projectType, out DTWizardBase wizard);

            return wizard;
        }

        public void CreateEditImageWizard(string imagePath, ProjectType forcedProjectType = ProjectType.EditDataImage)
        {
            string correctedPath = EngineHelper.GetImageMetaFileName(imagePath);

            bool IsData;

            // With no meta file name, forcedProjectType decides: EditDataImage gives the data
            // editor, and any other value gives the audio editor. Otherwise the image's own
            // IsAudio flag decides.
            if (string.IsNullOrEmpty(correctedPath))
            {
                IsData = forcedProjectType == ProjectType.EditDataImage;
            }
            else
            {
                IImageInfo inf;
                EngineHelper.DaemonEngine.GetImageInfo(correctedPath, out inf);
                IsData = !inf.IsAudio;
            }

            DTWizardBase desiredWizard = GetCurrentOrCreateNewWizard(IsData ? ProjectType.EditDataImage : ProjectType.EditAudioImage);

            if (desiredWizard.CanClose())
            {
                CurrentWizard = desiredWizard;
                CurrentWizard.CurrentPage = CurrentWizard.FirstPage;
                CurrentWizard.OnOpenWizard();

                EventAggregator.FireShowWizardPanel();
                CurrentWizard.OnOpenWizard();
                CurrentWizard.CurrentPage.Model.OnShowPage();

                if (!string.IsNullOrEmpty(correctedPath))
                {
                    // The path is applied from a background thread after a 500 ms pause and
                    // marshalled back to the main dispatcher, so it is set after the wizard has
                    // opened and shown its page. Assigning an empty string first makes the second
                    // assignment a change even if the same path was already set.
                    new System.Threading.Thread(() =>
                    {
                        System.Threading.Thread.Sleep(500);

                        ThreadHelper.ExecuteInMainDispatcher(() =>
                        {
                            // desiredWizard is type-checked but CurrentWizard is cast, so both
                            // must still be the same wizard when the callback runs. Only a wizard
                            // of one of these two types gets the path.
                            if (desiredWizard is CreateDataImageWizard)
                            {
                                (CurrentWizard as CreateDataImageWizard).WriteDataProjectVM.ImagePath = "";
                                (CurrentWizard as CreateDataImageWizard).WriteDataProjectVM.ImagePath = correctedPath;
                            }

                            if (desiredWizard is CreateAudioImageWizard)
                            {
                                (CurrentWizard as CreateAudioImageWizard)._audioProjectVM.ImagePath = "";
                                (CurrentWizard as CreateAudioImageWizard)._audioProjectVM.ImagePath = correctedPath;
                            }
                        }, true);
                    }).Start();
                }
            }
            else
            {
                DTMessageBox.Show(DTLocalization.GetString(8825)
                    .Replace("{0}", DTLocalization.GetString(8826)), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        public void CreateRamWizard(string imagePath)
        {
            // There is no CanClose check here. The RAM wizard is made current and shown, and
            // TryCreateRamSilent receives the path before OnOpenWizard runs. The cast requires the
            // CreateRAMDisc wizard to be a CreateRAMDiscWizard.
            CreateRAMDiscWizard ramWizard = (CreateRAMDiscWizard)GetCurrentOrCreateNewWizard(ProjectType.CreateRAMDisc);
            CurrentWizard = ramWizard;
            EventAggregator.FireShowWizardPanel();
            ramWizard.TryCreateRamSilent(imagePath);
            CurrentWizard.OnOpenWizard();
        }

        public void CreateBootableUSBWizard(string imagePath)
        {
            CurrentWizard = GetCurrentOrCreateNewWizard(ProjectType.WriteImageUSB);
            CurrentWizard.CurrentPage = CurrentWizard.FirstPage;
            // There is no CanClose check here. The first page's OnShowPage runs directly on the
            // wizard, before the image path is set and before the panel is shown.
            CurrentWizard.OnShowPage(CurrentWizard.CurrentPage);
            ((WriteBootImageToUSBWizard)CurrentWizard).SetImagePath(imagePath);

            EventAggregator.FireShowWizardPanel();
            CurrentWizard.OnOpenWizard();
        }

        public void CreateFileSharingSettingsWizard()
        {
            CurrentWizard = GetCurrentOrCreateNewWizard(ProjectType.CatchSettings);
            CurrentWizard.CurrentPage = CurrentWizard.FirstPage;
            // The same sequence as the bootable USB wizard, without a path.
            CurrentWizard.OnShowPage(CurrentWizard.CurrentPage);

            EventAggregator.FireShowWizardPanel();
            CurrentWizard.OnOpenWizard();
        }

        public bool RequestClose()
        {
            // Closing is allowed when no wizard exists. Otherwise every non-null wizard must allow
            // it and no quick erase may be running; for example, one wizard whose CanClose is
            // false, or an erase in progress, makes this false.
            if (_wizards != null && _wizards.Count > 0)
                return _wizards.Values.All(dtWizard => dtWizard is null || dtWizard.CanClose())
                    && !IsEraseInProgress;
            return true;
        }

        /// <summary>
        /// Does nothing when no wizard is current.
        /// </summary>
        public void RefreshCurrentWizard() => CurrentWizard?.RefreshCurrentPage();
    }
}
