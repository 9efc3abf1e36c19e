/*
 * Runs the write-image-to-USB wizard: it adds a settings page and a progress page, and when the
 * user presses Next onto the progress page it partitions the chosen device and then writes the
 * image. Partitioning runs as a task that starts the elevated service and calls its
 * CreatePartition. A separate thread waits for that task and then either raw-writes the image in
 * DD mode, or marks the partition bootable and copies the image through the elevated service or
 * the in-process media manager. WriteUsbProgressCallbackHandler carries progress, log lines and
 * cancellation from these calls to the progress page. A failed partition step finishes the
 * progress page with code 1 and nothing is written.
 */
using JalraLia.NET.Common;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;
using DotNetCommon.Enums;
using DotNetCommon.Localization;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using EngineLib;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using UacHelper.SharedClasses;


namespace DotNetCommon.ViewModel.Wizards
{
    public class WriteBootImageToUSBWizard : DTWizardBase
    {
        /// <summary>
        /// Settings page model; its image path, device, boot type, file system and mode flags drive
        /// every step of the write. Null until CreatePages runs.
        /// </summary>
        WriteBootImageToUSBVM _writeBootUsbPage;        
        /// <summary>
        /// Progress page model shared by the partition task, the write thread and the callback
        /// handlers, which all post log lines and progress to it.
        /// </summary>
        ProgressPageVM _progressPageVM;

        public WriteBootImageToUSBWizard(DTWizardHostBase wizardModel) : base(wizardModel, ProjectType.WriteImageUSB)
        {            
        }

        protected override void CreatePages()
        {
            // The base pages come first, so the USB settings page and then the progress page are
            // appended after them in this order.
            base.CreatePages();
            _writeBootUsbPage = new WriteBootImageToUSBVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateBootableUSBPage(), _writeBootUsbPage));

            _progressPageVM = new ProgressPageVM(this);
            // The write log is built up here across several steps, so a page refresh must not wipe
            // it.
            _progressPageVM.ClearLogOnRefresh = false;
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateProgressPage(), _progressPageVM));
        }

        public override void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
        {
            // The whole job starts only when the progress page is reached with Next. Going Back
            // onto it, or showing any other page, just falls through to the base call. The check
            // compares the page model by reference.
            if (_progressPageVM == newPageViewAndModelPair.Model && BaseApp.NextPressed)
            {
                SaveFieldStates();
                // Each run starts from an empty log and no file caption, since ClearLogOnRefresh
                // is off.
                _progressPageVM.LogTextItems.Clear();
                _progressPageVM.ProgressFileText = null;
                IMediaManager mediaManager = EngineHelper.DaemonEngine.GetMediaManager();
                _progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(LangConstants.id.ID_START_WRITING_IMAGE_TO_USB_PROGRESS_ITEM),
                                                          DateTime.Now.ToLongTimeString()));


                // Registered before any elevated call below, so progress, log and cancel queries
                // from the service reach this page. The handler stores the page object current at
                // this moment; the ref does not keep it bound to the field.
                WriteUsbProgressCallbackHandler writeUsbProgressCallbackHandler = new WriteUsbProgressCallbackHandler(ref _progressPageVM);                
                BaseApp.AdminOperationsDecider.CallbackInstance = writeUsbProgressCallbackHandler;

                Task<bool> createPartitionTask = null;

                // Captured by the dispatcher delegate in the task, which writes it there before
                // showing the wait dialog.
                string mainText = null;
                // Runs on the thread pool and returns true only when CreatePartition reported 0.
                // Both write paths wait on this task's result.
                createPartitionTask = Task<bool>.Factory.StartNew(() =>
                {                    
                    // Written inside the dispatcher delegates and read after each returns, which
                    // carries failures out of the UI calls into the task's result.
                    bool bCreatePartitionResult = true;
                    Tracer.TraceWrite("CreatePartition Thread Started", false);
                    // Starts as 1 (not success), so only a real 0 from CreatePartition counts as
                    // done.
                    int createPartitionResult = 1;

                    ThreadHelper.ExecuteInMainDispatcher(new Action(() =>
                    {
                        // Without the elevated service none of the partition or write calls can
                        // run, so the task ends with false right after logging the access error.
                        if (!BaseApp.AdminOperationsDecider.StartWCFServiceManualy())
                        {
                            bCreatePartitionResult = false;
                            _progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(LangConstants.id.ID_START_WRITING_IMAGE_TO_USB_PROGRESS_ADMIN_ACCESS_ERROR),
                                                              DateTime.Now.ToLongTimeString()));
                            Thread.Sleep(200);
                        }
                    }), true);
                    if (!bCreatePartitionResult)
                    {
                        return false;
                    }
                    ThreadHelper.ExecuteInMainDispatcher(new Action(() =>
                    {
                        mainText = DTLocalization.GetString(LangConstants.id.ID_CREATING_PARTITION);
                        // A modal wait dialog covers the partition step and is closed again near
                        // the end of the task.
                        WaitDialog.ShowDialogStatic(mainText);

                        _progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(LangConstants.id.ID_CREATING_PARTITION),
                                                          DateTime.Now.ToLongTimeString()));
                    }), true);
                    Thread.Sleep(200);

                    // Partition style follows the boot type: GPTUEFI or MBRUEFI give "UEFI", any
                    // other boot type gives "BIOS". The table passed later is "GPT" only for
                    // GPTUEFI, else "MBR". Example: MBRUEFI gives table "MBR" with style "UEFI".
                    string partitionStyle = (_writeBootUsbPage.BootTypeItem.Value == BootType.GPTUEFI || _writeBootUsbPage.BootTypeItem.Value == BootType.MBRUEFI) ? "UEFI" : "BIOS";
                    // Windows To Go forces NTFS and the combined "UEFIBIOS" style, overwriting the
                    // file system on the settings page itself.
                    if (_writeBootUsbPage.IsWindowsToGo)
                    {
                        _writeBootUsbPage.FileSystem = HDDFS.NTFS;
                        partitionStyle = "UEFIBIOS";
                    }

                    // Tested after Windows To Go, so when both flags are set DD mode wins with
                    // "BIOS" and exFAT.
                    if (_writeBootUsbPage.IsDDMode)
                    {
                        partitionStyle = "BIOS";
                        _writeBootUsbPage.FileSystem = HDDFS.exFAT;
                    }

                    // Blocks on this worker thread, with the wait dialog still open. The letter is
                    // sent as a string and the device size is cast to ulong. The fourth argument
                    // is true for every image that is not Linux.
                    createPartitionResult = BaseApp.AdminOperationsDecider.CreatePartition(_writeBootUsbPage.CurrentPhysicalDevice.Value.DeviceName,
                                                              _writeBootUsbPage.CurrentPhysicalDevice.Value.Letter.ToString(),
                                                              _writeBootUsbPage.DriveLabel,
                                                              !_writeBootUsbPage.IsLinuxImage,
                                                              _writeBootUsbPage.BootTypeItem.Value == BootType.GPTUEFI ? "GPT" : "MBR", partitionStyle,
                                                              _writeBootUsbPage.FileSystem.ToString(),
                                                              (ulong)_writeBootUsbPage.CurrentPhysicalDevice.Value.TotalSize);

                    ThreadHelper.ExecuteInMainDispatcher(new Action(() =>
                    {
                        // Codes 0, 2 and 4 are tested first. The cancel flag, set when the user
                        // refuses the service's confirmation prompt, is only consulted for other
                        // codes. Any remaining code is logged as a partition error.
                        if (createPartitionResult == 0)
                        {
                            _progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(LangConstants.id.ID_CREATING_PARTITION_DONE),
                                                          DateTime.Now.ToLongTimeString()));                        
                            
                        }
                        else if (createPartitionResult == 2 /*UI_USB_WRITING_MSG_POWEROFF_REQUIRED*/)
                        {
                            _progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(LangConstants.id.ID_START_WRITING_IMAGE_TO_USB_PROGRESS_POWER_OFF_REQUIRED),
                                                          DateTime.Now.ToLongTimeString()));        
                            bCreatePartitionResult = false;
                        }
                        else if (createPartitionResult == 4/*UI_USB_WRITING_MSG_ADMIN_ACCESS_REQUIRED*/)
                        {
                            _progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(LangConstants.id.ID_START_WRITING_IMAGE_TO_USB_PROGRESS_ADMIN_ACCESS_ERROR),
                                                          DateTime.Now.ToLongTimeString()));
                            bCreatePartitionResult = false;
                        }
                        else if (writeUsbProgressCallbackHandler.IsOperationCancelled)
                        {                            
                            _progressPageVM.IsCancelling = true;
                            bCreatePartitionResult = false;                            
                        }
                        else
                        {
                            _progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(LangConstants.id.ID_CREATING_PARTITION_ERROR),
                                                          DateTime.Now.ToLongTimeString()));
                            bCreatePartitionResult = false;
                        }
                    }), true);

                    // Closed from the worker thread after the result has been logged, whether the
                    // step succeeded or not.
                    WaitDialog.TryCloseWaitDialog();

                    return bCreatePartitionResult;
                });
                
                // DD mode writes the raw image once partitioning succeeds. Other modes go through
                // bootable marking and file copy.
                if (_writeBootUsbPage.IsDDMode)
                {
                    // A dedicated thread waits here, so the UI thread never blocks on the
                    // partition task.
                    new Thread((ThreadStart)(() =>
                    {
                        List<Task> TasksToWait = new List<Task>();
                        if (createPartitionTask != null)
                        {
                            TasksToWait.Add(createPartitionTask);
                        }

                        // As in the other branch, a failed or cancelled partition step finishes
                        // the page with code 1 and nothing is written.
                        Task.WaitAll(TasksToWait.ToArray());
                        if (createPartitionTask != null && !createPartitionTask.Result)
                        {
                            ThreadHelper.ExecuteInMainDispatcher(new Action(() =>
                            {
                                _progressPageVM.SetMaxStages(1);
                                _progressPageVM.SetCurrentStage(1);
                                _progressPageVM.OnSetProgress(100);
                                _progressPageVM.OnFinish(1);
                            }), true);
                            return;
                        }
                        // The pause comes before the raw write starts on this same background
                        // thread.
                        Thread.Sleep(1000);
                        WriteImageInDDMode();
                    })).Start();
                }
                else
                {
                    // Waits on its own thread too, but after the wait the whole write block runs
                    // inside one main-dispatcher call.
                    new Thread((ThreadStart)(() =>
                    {
                        List<Task> TasksToWait = new List<Task>();
                        if (createPartitionTask != null)
                        {
                            TasksToWait.Add(createPartitionTask);
                        }

                        Task.WaitAll(TasksToWait.ToArray());
                        Tracer.TraceWrite("WriteImage Thread Started", false);
                        ThreadHelper.ExecuteInMainDispatcher(new Action(() =>
                        {
                            // A false result means partitioning already logged its reason, so the
                            // page is driven to a single full stage and finished with code 1.
                            if (createPartitionTask != null)
                            {
                                if (!createPartitionTask.Result)
                                {                                    
                                    _progressPageVM.SetMaxStages(1);
                                    _progressPageVM.SetCurrentStage(1);
                                    _progressPageVM.OnSetProgress(100);
                                    _progressPageVM.OnFinish(1);
                                    return;
                                }
                            }

                            // Stays 0 for GPTUEFI, which skips marking and goes straight to
                            // writing.
                            int markResult = 0;

                            if (_writeBootUsbPage.BootTypeItem.Value != BootType.GPTUEFI)
                            {
                                markResult = BaseApp.AdminOperationsDecider.SetMarkerOfBootablePartition(_writeBootUsbPage.CurrentPhysicalDevice.Value.Letter.ToString());
                                // A marking failure is logged as an access error and the page
                                // finished with 1. Because markResult stays non-zero, the write
                                // block below is skipped.
                                if (markResult != 0)
                                {
                                    _progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(LangConstants.id.ID_START_WRITING_IMAGE_TO_USB_PROGRESS_ADMIN_ACCESS_ERROR),
                                                          DateTime.Now.ToLongTimeString()));
                                    _progressPageVM.OnFinish(1);
                                }
                            }

                            // UEFI is used for both GPTUEFI and MBRUEFI and is passed to the
                            // writers as 1 or 0.
                            bool isUseUEFI = (_writeBootUsbPage.BootTypeItem.Value == BootType.GPTUEFI || _writeBootUsbPage.BootTypeItem.Value == BootType.MBRUEFI);

                            if (markResult == 0)
                            {

                                if (_writeBootUsbPage.IsLinuxImage)
                                {
                                    // Linux images are always written by the elevated service as
                                    // osUbuntu with index 0. A false result logs an access error
                                    // and finishes through the callback handler with 1.
                                    bool linuxCreateboot = BaseApp.AdminOperationsDecider.CreateBootableFlash(_writeBootUsbPage.ImagePath, _writeBootUsbPage.CurrentPhysicalDevice.Value.Letter.ToString(),                                                                            
                                                                    _writeBootUsbPage.Password, BootableImageOS.osUbuntu, Convert.ToInt32(isUseUEFI), 0, Convert.ToInt32(true));
                                    if (!linuxCreateboot)
                                    {
                                        _progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(LangConstants.id.ID_START_WRITING_IMAGE_TO_USB_PROGRESS_ADMIN_ACCESS_ERROR),
                                                              DateTime.Now.ToLongTimeString()));
                                        writeUsbProgressCallbackHandler.OnFinish(1);
                                        return;
                                    }
                                }
                                else
                                {
                                    int canCreateFlash = 0;
                                    // The media manager reports through canCreateFlash whether it
                                    // can write the drive itself. A non-zero value picks the
                                    // in-process path for plain Windows images.
                                    mediaManager.CanCreateBootableFlash(_writeBootUsbPage.CurrentPhysicalDevice.Value.Letter.ToString(), out canCreateFlash);
                                    BootableImageOS bootableImageOS = BootableImageOS.osWIN;
                                    int selectedIndex = 0;
                                    if (_writeBootUsbPage.IsWindowsToGo)
                                    {
                                        bootableImageOS = BootableImageOS.osWINTOGO;
                                        // For Windows To Go, -1 means no edition was chosen.
                                        // Otherwise the selected OS entry supplies its index.
                                        selectedIndex = -1;
                                        if (_writeBootUsbPage.SelectedOS != null)
                                        {
                                            selectedIndex = _writeBootUsbPage.SelectedOS.Value.Value.index;
                                        }
                                    }
                                    
                                    // Windows To Go always goes to the elevated service, even when
                                    // the media manager could write the drive. The in-process path
                                    // reports straight to the progress page model.
                                    if (canCreateFlash != 0 && !_writeBootUsbPage.IsWindowsToGo)
                                    {
                                        mediaManager.CreateBootableFlash(_writeBootUsbPage.ImagePath, _writeBootUsbPage.CurrentPhysicalDevice.Value.Letter.ToString(),
                                                                    _writeBootUsbPage.Password, bootableImageOS, Convert.ToInt32(isUseUEFI), selectedIndex, _progressPageVM, null, Convert.ToInt32(true));

                                    }
                                    else
                                    {
                                        BaseApp.AdminOperationsDecider.CreateBootableFlash(_writeBootUsbPage.ImagePath, _writeBootUsbPage.CurrentPhysicalDevice.Value.Letter.ToString(),
                                                                    _writeBootUsbPage.Password, bootableImageOS, Convert.ToInt32(isUseUEFI), selectedIndex, Convert.ToInt32(true));
                                    }
                                }
                            }
                        }), true);
                    })).Start();
                }
                // Sent as soon as the threads are started, so it records the chosen image type
                // whatever the outcome.
                SendGA();
            }

            // Called for every page change, always with null in place of the old page.
            base.OnShowPage(newPageViewAndModelPair, null);
        }

        private void SendGA()
        {
            // Linux is checked before DD mode, so a Linux image in DD mode is reported as "Linux".
            // Anything else is "Windows".
            string eventAction = "Windows";
            if (_writeBootUsbPage.IsLinuxImage)
            {
                eventAction = "Linux";
            }
            else if (_writeBootUsbPage.IsDDMode)
            {
                eventAction = "Raspberry";
            }
            SenderGoogleAnalytics.SendMessageEvent("Application", "bootableOStype", eventAction);
        }

        /// <summary>
        /// Runs on the DD thread after partitioning succeeded. It installs a fresh callback handler
        /// for the raw write, replacing the one used for partitioning.
        /// </summary>
        private void WriteImageInDDMode()
        {            
            BaseApp.AdminOperationsDecider.CallbackInstance = new WriteUsbProgressCallbackHandler(ref _progressPageVM);
            bool adminAccess = true;
            // The elevated service is started again. On failure the page is driven to one full
            // stage and finished with code 1 instead of writing.
            ThreadHelper.ExecuteInMainDispatcher(new Action(() =>
            {
                if (!BaseApp.AdminOperationsDecider.StartWCFServiceManualy())
                {
                    adminAccess = false;
                    _progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(LangConstants.id.ID_START_WRITING_IMAGE_TO_USB_PROGRESS_ADMIN_ACCESS_ERROR),
                                                      DateTime.Now.ToLongTimeString()));
                    Thread.Sleep(200);
                }
            }), true);
            if (adminAccess)
            {
                // The device letter, image path and password go to the elevated service, with true
                // as the final argument. Progress then arrives through the new callback handler.
                BaseApp.AdminOperationsDecider.USBWriteImage(_writeBootUsbPage.CurrentPhysicalDevice.Value.Letter.ToString(), _writeBootUsbPage.ImagePath, _writeBootUsbPage.Password, true);
            }
            else
            {
                _progressPageVM.SetMaxStages(1);
                _progressPageVM.SetCurrentStage(1);
                _progressPageVM.OnSetProgress(100);
                _progressPageVM.OnFinish(1);
            }
        }

        /// <summary>
        /// Has no effect until CreatePages has built the settings page, and does not start a write
        /// itself.
        /// </summary>
        public void SetImagePath(string imagePath)
        {
            if (_writeBootUsbPage != null)
            {
                _writeBootUsbPage.ImagePath = imagePath;
            }
        }

        #region Properties

        public override string FeatureGUID
        {
            // Fixed feature key "usb" for this wizard.
            get { return "usb"; }
        }
        #endregion
    }

    /// <summary>
    /// These are standard WCF callback settings. Multiple lets service callbacks arrive
    /// concurrently, and UseSynchronizationContext = false runs them on service threads rather than
    /// the UI thread. So every forward below reaches the progress page from a background thread,
    /// and only AskUserConfirmation switches to the dispatcher.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple,
                     UseSynchronizationContext = false,
                     IncludeExceptionDetailInFaults = true)]        
    public class WriteUsbProgressCallbackHandler : IWriteUsbProgressCallback, IMediaProcessLogHandler, IProgressEvents
    {
        ProgressPageVM _progressPage = null;
        /// <summary>
        /// Set only by AskUserConfirmation when the user declines the abort prompt. The partition
        /// result check reads it to tell a cancel apart from an error.
        /// </summary>
        public bool IsOperationCancelled = false;        
        /// <summary>
        /// Queried from the progress page on every read: 0 means not cancelled, any other value
        /// cancelled. The three cancel queries below all return this value.
        /// </summary>
        private int _isCanceled
        {
            get
            {
                int isCanceled = 0;
                _progressPage.GetIsCanceled(out isCanceled);
                return isCanceled;
            }
        }

        public WriteUsbProgressCallbackHandler(ref ProgressPageVM progressPage)
        {
            _progressPage = progressPage;
        }

        public void OnBurnMessage(string Message, TMediaProcessLogMessageType MessageType)
        {
            _progressPage.OnBurnMessage(Message, MessageType);
        }        

        public void OnSetProgress(double nPercent)
        {
            _progressPage.OnSetProgress(nPercent);
        }

        public void OnFinish(int hrResult)
        {
            _progressPage.OnFinish(hrResult);
        }

        public int GetIsCanceled()
        {
            return _isCanceled;
        }

        public void GetIsCanceled(out int pbIsCanceled)
        {
            pbIsCanceled = _isCanceled;
        }

        public void OnCheckCancel(out int pvbIsCancel)
        {
            pvbIsCancel = _isCanceled;
        }

        public void SetMaxStages(int nMaxStages)
        {
            _progressPage.SetMaxStages(nMaxStages);
        }

        public void SetCurrentStage(int nStage)
        {
            _progressPage.SetCurrentStage(nStage);
        }

        public bool AskUserConfirmation(UacHelper.SharedClasses.WriteFlashResult question)
        {
            bool confirm = false;
            // Reset on every prompt, so only the latest answer counts. Any question other than the
            // abort confirmation returns false and leaves the flag false.
            IsOperationCancelled = false;
            ThreadHelper.ExecuteInMainDispatcher(new Action(() =>
            {
                if (question == WriteFlashResult.WFR_ABORT_OP_CONFIRM_IN_POST2017)
                {
                    // OK confirms and returns true. Any other result returns false and marks the
                    // operation as cancelled by the user.
                    confirm = (JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox.DTMessageBox.Show(System.Windows.Application.Current.MainWindow, DTLocalization.GetString(DotNetCommon.Localization.LangConstants.id.ID_DELETE_GET_CONFIRM_MESSAGE), null, System.Windows.MessageBoxButton.OKCancel,
                            System.Windows.MessageBoxImage.Question, DTLocalization.GetString(DotNetCommon.Localization.LangConstants.id.ID_PROGRESS_PAGE_BUTTON_CANCEL), false, 180) == System.Windows.MessageBoxResult.OK);
                    {                        
                        if (!confirm)
                        {
                            IsOperationCancelled = true;
                        }
                    }
                }

            }), true);

            return confirm;
        }

        public void GetMaxStages(out int pnMaxStages)
        {
            _progressPage.GetMaxStages(out pnMaxStages);
        }

        public void GetCurrentStage(out int pnStage)
        {
            _progressPage.GetCurrentStage(out pnStage);
        }

        public void OnProgress(long nCurrentSector, long nTotalPos)
        {
            _progressPage.OnProgress(nCurrentSector, nTotalPos);
        }

        public void OnSetLogEvent(string bsLogEvent)
        {
            _progressPage.OnSetLogEvent(bsLogEvent);
        }

        /// <summary>
        /// Buffer status reports are accepted and ignored.
        /// </summary>
        public void OnSetBuferStatus(int nPercent)
        {
        }

        /// <summary>
        /// Message box requests from the engine are ignored, and no dialog is shown.
        /// </summary>
        public void OnMessageBox(string Message, int MessageType)
        {
        }

        /// <summary>
        /// Text input is never collected: the out values are always an empty string and 0.
        /// </summary>
        public void OnMessageEdit(string Caption, string Label, out string Text, int TextSize, string ImageFile, int IsPassword, out int bRet)
        {
            Text = "";
            bRet = 0;
        }
    }

    /// <summary>
    /// Every member throws NotImplementedException, so an instance satisfies the callback interface
    /// type but must not receive any calls.
    /// </summary>
    public class CallbackHandlerDummy : IWriteUsbProgressCallback
    {
        public void OnBurnMessage(string Message, TMediaProcessLogMessageType MessageType)
        {
            throw new NotImplementedException();
        }

        public void OnSetProgress(double nPercent)
        {
            throw new NotImplementedException();
        }

        public void OnFinish(int hrResult)
        {
            throw new NotImplementedException();
        }

        public void OnProgress(long nCurrentSector, long nTotalPos)
        {
            throw new NotImplementedException();
        }

        public void OnSetLogEvent(string bsLogEvent)
        {
            throw new NotImplementedException();
        }

        public void OnCancel()
        {
            throw new NotImplementedException();
        }

        public int GetIsCanceled()
        {
            throw new NotImplementedException();
        }

        public void SetMaxStages(int nMaxStages)
        {
            throw new NotImplementedException();
        }

        public void SetCurrentStage(int nStage)
        {
            throw new NotImplementedException();
        }

        public bool AskUserConfirmation(WriteFlashResult question)
        {
            throw new NotImplementedException();
        }
    }
}
