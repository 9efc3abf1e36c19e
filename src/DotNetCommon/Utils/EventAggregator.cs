/*
 * Acts as a process-wide hub of static events: any code can subscribe to an event here, and any
 * code can raise it through the matching Fire method. Each Fire method invokes its event when at
 * least one handler is attached and does nothing otherwise. Handlers run synchronously on the
 * caller's thread, in the order they subscribed. Most events carry no data or pass their arguments
 * through unchanged. The completion events for wizard operations share one shape: wizard, cancel
 * flag and integer result. Because the events are static, every subscriber stays reachable until
 * it removes its handler.
 */
using DotNetCommon.Structs;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;

namespace DotNetCommon.Utils
{
    public static class EventAggregator
    {
        // Global event aggregator -----------------------
        // N.B. Never declare the C# standard way as it has a race condition when checking
        // for the event to be null. Instead use the statement with ? shown below in order
        // to take a local copy of the event before being accessed on another thread
        // http://msdn.microsoft.com/en-us/library/ms366768.aspx
        // http://stackoverflow.com/questions/11538846/events-race-condition
        // http://stackoverflow.com/questions/4126991/c-sharp-event-firing-race-conditions-what-is-this-code-snippet-doing

        // GlobalKeyDown
        public delegate void GlobalKeyDownHandler( System.Windows.Input.KeyEventArgs e );
        /// <summary>
        /// Forwards the WPF KeyEventArgs object itself. A handler that sets e.Handled changes the
        /// same instance that the raiser and any later handlers see.
        /// </summary>
        public static event GlobalKeyDownHandler OnGlobalKeyDown;
        /// <summary>
        /// Each Fire method follows this shape: read the event field, and if a handler list exists,
        /// invoke it; with no subscribers the call is a no-op. An exception thrown by one handler
        /// skips the remaining handlers and propagates to whoever called the Fire method.
        /// </summary>
        public static void FireGlobalKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (OnGlobalKeyDown != null)
            {
                OnGlobalKeyDown(e);
            }
        }


        // VirtualDeviceRemovedOrAdded
        public delegate void VirtualDeviceRemovedOrAddedHandler();
        /// <summary>
        /// A parameterless notification. Nothing identifies which device changed or whether it was
        /// added or removed, so subscribers must look up the current state themselves.
        /// </summary>
        public static event VirtualDeviceRemovedOrAddedHandler OnVirtualDeviceRemovedOrAdded;
        public static void FireVirtualDeviceRemovedOrAdded()
        {
            if (OnVirtualDeviceRemovedOrAdded != null)
            {
                OnVirtualDeviceRemovedOrAdded();
            }
        }


        // WizardChanged
        public delegate void WizardChangedHandler(string wizardProjectType);
        /// <summary>
        /// Carries the project type as a plain string, the same form OnWizardClosed uses, so
        /// subscribers that compare the two must agree on the string values.
        /// </summary>
        public static event WizardChangedHandler OnWizardChanged;
        public static void FireWizardChanged(string wizardProjectType)
        {
            if (OnWizardChanged != null)
            {
                OnWizardChanged( wizardProjectType );
            }
        }


        // WizardTabMoveBack
        public delegate void WizardTabMoveBackHandler(DTWizardBase wizard);
        /// <summary>
        /// Passes the wizard instance, so one subscriber can serve several wizards and act only on
        /// the one that moved back.
        /// </summary>
        public static event WizardTabMoveBackHandler OnWizardTabMoveBack;
        public static void FireWizardTabMoveBack(DTWizardBase wizard)
        {
            if (OnWizardTabMoveBack != null)
            {
                OnWizardTabMoveBack( wizard );
            }
        }

        // WizardOpened
        public delegate void FireShowMainWindowDialogChangedHandler(string dialogName);
        /// <summary>
        /// Raised only by FireShowCustomPage, whose name does not match the event's. Subscribers
        /// attach to OnShowMainWindowDialogChanged and receive the dialog name.
        /// </summary>
        public static event FireShowMainWindowDialogChangedHandler OnShowMainWindowDialogChanged;
        public static void FireShowCustomPage(string dialogName)
        {
            if (OnShowMainWindowDialogChanged != null)
            {
                OnShowMainWindowDialogChanged(dialogName);
            }
        }

        // WizardClosed
        public delegate void WizardClosedHandler(string wizardProjectType);
        public static event WizardClosedHandler OnWizardClosed;
        public static void FireWizardClosed(string wizardProjectType)
        {
            if (OnWizardClosed != null)
            {
                OnWizardClosed(wizardProjectType);
            }
        }


        // Network Device Browsing
        public delegate void NetworkDevicePageChangedHandler(NetworkDevice device);
        /// <summary>
        /// The three network browsing events all pass a NetworkDevice. Subscribers tell a page
        /// change, a page close and the end of browsing apart only by which event fired.
        /// </summary>
        public static event NetworkDevicePageChangedHandler OnNetworkDevicePageChanged;
        public static void FireNetworkDevicePageChanged(NetworkDevice device)
        {
            if (OnNetworkDevicePageChanged != null)
            {
                OnNetworkDevicePageChanged(device);
            }
        }


        // Network Device Browsing
        public delegate void NetworkDevicePageClosedHandler(NetworkDevice device);
        public static event NetworkDevicePageClosedHandler OnNetworkDevicePageClosed;
        public static void FireNetworkDevicePageClosed(NetworkDevice device)
        {
            if (OnNetworkDevicePageClosed != null)
            {
                OnNetworkDevicePageClosed(device);
            }
        }


        // Network Device Browsing
        public delegate void NetworkDeviceStoppedBrowsingHandler(NetworkDevice device);
        public static event NetworkDeviceStoppedBrowsingHandler OnNetworkDeviceStoppedBrowsing;
        /// <summary>
        /// Unlike the other raisers, this one keeps the On prefix in its name: call
        /// FireOnNetworkDeviceStoppedBrowsing to raise OnNetworkDeviceStoppedBrowsing.
        /// </summary>
        public static void FireOnNetworkDeviceStoppedBrowsing(NetworkDevice device)
        {
            if (OnNetworkDeviceStoppedBrowsing != null)
            {
                OnNetworkDeviceStoppedBrowsing(device);
            }
        }

        // Audio Track ScrollingIntoView
        public delegate void ScrollingIntoViewHanler(AudioData item);
        /// <summary>
        /// Passes the AudioData item to bring into view. The delegate type is spelled
        /// ScrollingIntoViewHanler, and code that declares a variable of it must use that exact
        /// name.
        /// </summary>
        public static event ScrollingIntoViewHanler OnScrollingIntoView;
        public static void FireScrollingIntoView(AudioData item)
        {
            if (OnScrollingIntoView != null)
            {
                OnScrollingIntoView(item);
            }
        }


        // MountFinished
        public delegate void MountFinishedHandler(string fileName, bool succeeded);
        /// <summary>
        /// Reports the file name together with a success flag, so a failed mount is signalled
        /// through the same event as a successful one.
        /// </summary>
        public static event MountFinishedHandler OnMountFinished;
        public static void FireMountFinished(string fileName, bool succeeded)
        {
            if (OnMountFinished != null)
            {
                OnMountFinished(fileName, succeeded);
            }
        }


        // ConvertFinished
        public delegate void ConvertFinishedHandler(bool bCancelled, int nCurrentStage);
        /// <summary>
        /// Passes the cancel flag and stage number exactly as the raiser supplies them; nothing
        /// here checks the range of nCurrentStage.
        /// </summary>
        public static event ConvertFinishedHandler OnConvertFinished;
        public static void FireConvertFinished(bool bCancelled, int nCurrentStage)
        {
            if (OnConvertFinished != null)
            {
                OnConvertFinished(bCancelled, nCurrentStage);
            }
        }


        // MakeDiscImageFinished
        public delegate void MakeDiscImageFinishedHandler(DTWizardBase Wizard, bool bCancelled, int result);
        /// <summary>
        /// The completion events from here through OnWritableRomCreationFinished each pass a
        /// wizard, a cancel flag and an int result unchanged. Their Fire methods never inspect
        /// result.
        /// </summary>
        public static event MakeDiscImageFinishedHandler OnMakeDiscImageFinished;
        public static void FireMakeDiscImageFinished(DTWizardBase Wizard, bool bCancelled, int result)
        {
            if (OnMakeDiscImageFinished != null)
            {
                OnMakeDiscImageFinished(Wizard, bCancelled, result);
            }
        }


        // CreateVHDFinished
        public delegate void CreateVHDFinished(DTWizardBase Wizard, bool isCanceling, int result);
        /// <summary>
        /// CreateVHDFinished, CreateTrueCryptFinished, BurnDataFinished and the other same-shaped
        /// delegates are distinct types. One handler method can subscribe to several of them, but a
        /// delegate instance of one type cannot be added to another type's event.
        /// </summary>
        public static event CreateVHDFinished OnCreateVHDFinished;
        public static void FireCreateVHDFinished(DTWizardBase Wizard, bool isCanceling, int result)
        {
            if (OnCreateVHDFinished != null)
            {
                OnCreateVHDFinished(Wizard, isCanceling, result);
            }
        }


        // CreateTrueCryptFinished
        public delegate void CreateTrueCryptFinished(DTWizardBase Wizard, bool isCanceling, int result);
        public static event CreateTrueCryptFinished OnCreateTrueCryptFinished;
        public static void FireCreateTrueCryptFinished(DTWizardBase Wizard, bool isCanceling, int result)
        {
            if (OnCreateTrueCryptFinished != null)
            {
                OnCreateTrueCryptFinished(Wizard, isCanceling, result);
            }
        }


        // BurnDataFinished
        public delegate void BurnDataFinished(DTWizardBase Wizard, bool isCanceling, int result);
        public static event BurnDataFinished OnBurnDataFinished;
        public static void FireBurnDataFinished(DTWizardBase Wizard, bool isCanceling, int result)
        {
            if (OnBurnDataFinished != null)
            {
                OnBurnDataFinished(Wizard, isCanceling, result);
            }
        }


        // WriteProtectedDataFinished
        public delegate void WriteProtectedDataFinished(DTWizardBase Wizard, bool isCanceling, int result);
        public static event WriteProtectedDataFinished OnWriteProtectedDataFinished;
        public static void FireWriteProtectedDataFinished(DTWizardBase Wizard, bool isCanceling, int result)
        {
            if (OnWriteProtectedDataFinished != null)
            {
                OnWriteProtectedDataFinished(Wizard, isCanceling, result);
            }
        }


        // BurnAudioFinished
        public delegate void BurnAudioFinished(DTWizardBase Wizard, bool isCanceling, int result);
        public static event BurnAudioFinished OnBurnAudioFinished;
        public static void FireBurnAudioFinished(DTWizardBase Wizard, bool isCanceling, int result)
        {
            if (OnBurnAudioFinished != null)
            {
                OnBurnAudioFinished(Wizard, isCanceling, result);
            }
        }


        // CreateDataImageFinished
        public delegate void CreateDataImageFinishedHandler(DTWizardBase Wizard, bool isCanceling, int result);
        public static event CreateDataImageFinishedHandler OnCreateDataImageFinished;
        public static void FireCreateDataImageFinished(DTWizardBase Wizard, bool isCanceling, int result)
        {
            if (OnCreateDataImageFinished != null)
            {
                OnCreateDataImageFinished(Wizard, isCanceling, result);
            }
        }


        // EditDataImageFinished
        public delegate void EditDataImageFinished(DTWizardBase Wizard, bool isCanceling, int result);
        public static event EditDataImageFinished OnEditDataImageFinished;
        public static void FireEditDataImageFinished(DTWizardBase Wizard, bool isCanceling, int result)
        {
            if (OnEditDataImageFinished != null)
            {
                OnEditDataImageFinished(Wizard, isCanceling, result);
            }
        }


        // CreateAudioImageFinished
        public delegate void CreateAudioImageFinishedHandler(DTWizardBase Wizard, bool isCanceling, int result);
        public static event CreateAudioImageFinishedHandler OnCreateAudioImageFinished;
        public static void FireCreateAudioImageFinished(DTWizardBase Wizard, bool isCanceling, int result)
        {
            if (OnCreateAudioImageFinished != null)
            {
                OnCreateAudioImageFinished(Wizard, isCanceling, result);
            }
        }


        // EditAudioImageFinished
        public delegate void EditAudioImageFinishedHandler(DTWizardBase Wizard, bool isCanceling, int result);
        public static event EditAudioImageFinishedHandler OnEditAudioImageFinished;
        public static void FireEditAudioImageFinished(DTWizardBase Wizard, bool isCanceling, int result)
        {
            if (OnEditAudioImageFinished != null)
            {
                OnEditAudioImageFinished(Wizard, isCanceling, result);
            }
        }


        // WritableRomCreationFinished
        public delegate void WritableRomCreationFinishedHandler(DTWizardBase Wizard, bool bCancelled, int result);
        /// <summary>
        /// Names its flag bCancelled, like OnMakeDiscImageFinished, while the others in this group
        /// call it isCanceling. Only the parameter name differs; position and type are the same.
        /// </summary>
        public static event WritableRomCreationFinishedHandler OnWritableRomCreationFinished;
        public static void FireWritableRomCreationFinished(DTWizardBase Wizard, bool bCancelled, int result)
        {
            if (OnWritableRomCreationFinished != null)
            {
                OnWritableRomCreationFinished(Wizard, bCancelled, result);
            }
        }


        // WindowStateChangedHanler
        public delegate void WindowStateChangedHanler();
        /// <summary>
        /// Carries no data, so subscribers must read the window state themselves.
        /// </summary>
        public static event WindowStateChangedHanler OnWindowStateChanged;
        public static void FireWindowStateChanged()
        {
            if (OnWindowStateChanged != null)
            {
                OnWindowStateChanged();
            }
        }


        // BeforeMainContentChangedHandler
        public delegate void BeforeMainContentChangedHandler();
        /// <summary>
        /// Because handlers run before FireBeforeMainContentChanged returns, whatever they do
        /// finishes before the raiser goes on to change anything.
        /// </summary>
        public static event BeforeMainContentChangedHandler OnBeforeMainContentChanged;
        public static void FireBeforeMainContentChanged()
        {
            if (OnBeforeMainContentChanged != null)
            {
                OnBeforeMainContentChanged();
            }
        }


        // ShowWizardPanel
        public delegate void ShowWizardPanelHanler();
        /// <summary>
        /// Carries no argument, so a subscriber cannot tell from the event alone which wizard is
        /// being shown.
        /// </summary>
        public static event ShowWizardPanelHanler OnShowWizardPanel;
        public static void FireShowWizardPanel()
        {
            if (OnShowWizardPanel != null)
            {
                OnShowWizardPanel();
            }
        }


        // OnHideWizardPanel
        public delegate void HideWizardPanelHanler(DTWizardBase wizard);
        /// <summary>
        /// Hiding passes the wizard being hidden, unlike OnShowWizardPanel, which carries nothing.
        /// </summary>
        public static event HideWizardPanelHanler OnHideWizardPanel;
        public static void FireHideWizardPanel(DTWizardBase wizard)
        {
            if (OnHideWizardPanel != null)
            {
                OnHideWizardPanel(wizard);
            }
        }


        // OnApplicationClosing
        public delegate void ApplicationClosingHanler();
        /// <summary>
        /// Raised synchronously, so a handler that blocks delays everything the caller does after
        /// firing it.
        /// </summary>
        public static event ApplicationClosingHanler OnApplicationClosing;
        public static void FireApplicationClosing()
        {
            if (OnApplicationClosing != null)
            {
                OnApplicationClosing();
            }
        }


        // OnDiskAddedRemoved
        public delegate void DiskAddedRemovedHanler();
        public static event DiskAddedRemovedHanler OnDiskAddedRemoved;
        public static void FireDiskAddedRemoved()
        {
            if (OnDiskAddedRemoved != null)
            {
                OnDiskAddedRemoved();
            }
        }


        // WizardOperationStarted
        public delegate void WizardOperationStartedHandler();
        public static event WizardOperationStartedHandler OnWizardOperationStarted;
        public static void FireWizardOperationStarted()
        {
            if (OnWizardOperationStarted != null)
            {
                OnWizardOperationStarted();
            }
        }

        // WizardOperationFinished
        public delegate void WizardOperationFinishedHandler(ProjectType projectType, bool isCanceling, int result);
        /// <summary>
        /// Identifies the finished operation by ProjectType rather than by wizard instance, so
        /// subscribers can react without holding a reference to the wizard.
        /// </summary>
        public static event WizardOperationFinishedHandler OnWizardOperationFinished;
        public static void FireWizardOperationFinished(ProjectType projectType, bool isCanceling, int result)
        {
            if (OnWizardOperationFinished != null)
            {
                OnWizardOperationFinished(projectType, isCanceling, result);
            }
        }

        // LicenseUpdated
        public delegate void LicenseUpdatedHandler();
        /// <summary>
        /// Uses the LicenseUpdatedHandler delegate for the update-available event; the delegate is
        /// parameterless, so no update details travel with it.
        /// </summary>
        public static event LicenseUpdatedHandler OnUpdateIsAvailable;
        public static void FireUpdateIsAvailable()
        {
            // The null-conditional operator evaluates the event field once, so the null test and
            // the invocation use the same delegate instance.
            OnUpdateIsAvailable?.Invoke();
        }

        public delegate void LicenseStateSavedAndReadyHandler();
        /// <summary>
        /// A parameterless signal raised through FireLicenseStateSavedAndReady; subscribers receive
        /// no state with it.
        /// </summary>
        public static event LicenseStateSavedAndReadyHandler OnLicenseStateSavedAndReady;
        public static void FireLicenseStateSavedAndReady()
        {
            if (OnLicenseStateSavedAndReady != null)
            {
                OnLicenseStateSavedAndReady();
            }
        }

        // OnRecheckWinIntegration
        public delegate void RecheckWinIntegrationHandler();
        public static event RecheckWinIntegrationHandler OnRecheckWinIntegration;
        public static void FireRecheckWinIntegration()
        {
            if (OnRecheckWinIntegration != null)
            {
                OnRecheckWinIntegration();
            }
        }

        // OnMenuSizeChanged
        public delegate void MenuSizeChangedHandler(object menuSize);
        /// <summary>
        /// Passes the size as object, so each subscriber must cast it or check its runtime type. A
        /// failed cast throws inside that handler and skips the handlers after it.
        /// </summary>
        public static event MenuSizeChangedHandler OnMenuSizeChanged;
        public static void FireMenuSizeChanged(object menuSize)
        {
            if (OnMenuSizeChanged != null)
            {
                OnMenuSizeChanged(menuSize);
            }
        }

        // OnRecheckCatchIntegration
        public delegate void RecheckCatchShellIntegrationhandler();
        public static event RecheckCatchShellIntegrationhandler OnRecheckCatchShellIntegration;
        public static void FireRecheckCatchShellIntegration()
        {
            if (OnRecheckCatchShellIntegration != null)
            {
                OnRecheckCatchShellIntegration();
            }
        }

        public delegate void BackupSourceDeviceChanged();
        /// <summary>
        /// Raised by FireBackupDeviceChanged, whose name leaves out Source. The delegate type has
        /// no Handler suffix.
        /// </summary>
        public static event BackupSourceDeviceChanged OnBackupSourceDeviceChanged;
        public static void FireBackupDeviceChanged()
        {
            if (OnBackupSourceDeviceChanged != null)
            {
                OnBackupSourceDeviceChanged();
            }
        }

        public delegate void BackupSourceCategoryChanged();
        /// <summary>
        /// Like the device event above, carries no information about which category is now
        /// selected.
        /// </summary>
        public static event BackupSourceCategoryChanged OnBackupSourceCategoryChanged;
        public static void FireBackupSourceCategoryChanged()
        {
            if (OnBackupSourceCategoryChanged != null)
            {
                OnBackupSourceCategoryChanged();
            }
        }

        // EmailChanged
        public delegate void EmailChangedHandler();
        /// <summary>
        /// Carries no data, so the new value is not delivered with the notification.
        /// </summary>
        public static event EmailChangedHandler OnEmailChanged;
        public static void FireEmailChanged()
        {
            if (OnEmailChanged != null)
            {
                OnEmailChanged();
            }
        }
    }
}
