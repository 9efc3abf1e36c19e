/*
 * Writes a project tree as a password-protected image file onto a selected drive in USB mode,
 * optionally formatting the drive first. CreatePages builds the device-selection page, a
 * write-data project model whose progress is sent to that page, and a progress page, then links
 * the device page to the project model. When the progress page is reached through Next, OnShowPage
 * checks the license and feature state, builds save-image parameters, and starts a thread that
 * waits for any format task before asking the media manager to save the image. A finish-event
 * handler, subscribed in the constructor and removed in Destroy, copies an extractor to the drive
 * root when the write result is 0.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Base;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using DotNetCommon.App;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using EngineLib;
using UacHelper.SharedClasses;

namespace DotNetCommon.ViewModel.Wizards
{
    public class ProtectedDataWizard : DTWizardBase
    {
        /// <summary>
        /// Device page model; it is null until CreatePages runs, which IsUSBMode guards against but
        /// the finish handler and OnShowPage do not.
        /// </summary>
        ProtectUSBVM _protectedDataDeviceSelectionVM;
        WriteDataProjectVM WriteDataProjectVM;
        ProgressPageVM _progressPageVM;
        #region FieldStates
        public override int PreProgressPageNextBtnTextTranslationId => 8479;
        #endregion

        public ProtectedDataWizard(DTWizardHostBase wizardModel) : base(wizardModel, ProjectType.WriteProtectedData)
        {
            // Subscribed until Destroy; the handler reads the device page, so it
            // relies on CreatePages having run before a write finishes.
            EventAggregator.OnWriteProtectedDataFinished += OnWriteProtectedDataFinishedParams;
        }

        public override void Destroy()
        {
            base.Destroy();
            EventAggregator.OnWriteProtectedDataFinished -= OnWriteProtectedDataFinishedParams;
        }

        /// <summary>
        /// Only result is read, so a finished write raised by any wizard triggers the copy; with
        /// drive letter E and result 0 the extractor goes to "E:\".
        /// </summary>
        public void OnWriteProtectedDataFinishedParams(DTWizardBase Wizard, bool isCanceling, int result)
        {
            if (result == 0)
            {
                EngineHelper.CopyExtractor(_protectedDataDeviceSelectionVM.CurrentPhysicalDevice.Value.Letter + ":\\");
            }   
        }

        /// <summary>
        /// Returns false before CreatePages has created the device page, rather than throwing.
        /// </summary>
        public bool IsUSBMode()
        {
            return _protectedDataDeviceSelectionVM != null && _protectedDataDeviceSelectionVM.IsUsbMode;
        }

        protected override void CreatePages()
        {
            base.CreatePages();

            // The device page is created first because the project model's progress callback and
            // the link below both refer to it.
            _protectedDataDeviceSelectionVM = new ProtectUSBVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateProtectUSBPage(), _protectedDataDeviceSelectionVM));

            WriteDataProjectVM = new WriteDataProjectVM(this, false, false);
            WriteDataProjectVM.CurrentFileSystem = new ViewModelItem<DiskFileSystemType>("UDF", DiskFileSystemType.fsUDF);
            WriteDataProjectVM.OnProgressChanged = _protectedDataDeviceSelectionVM.ChangeProgress;

            _protectedDataDeviceSelectionVM.LinkedViewModelVM = WriteDataProjectVM;
            // Refresh runs after LinkedViewModelVM is set, so the device page can read the linked
            // project model.
            _protectedDataDeviceSelectionVM.Refresh();

            _progressPageVM = new ProgressPageVM(this);
            // The log is kept across refreshes; the USB branch clears it itself just before a
            // write starts.
            _progressPageVM.ClearLogOnRefresh = false;
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateProgressPage(), _progressPageVM));
        }

        public override void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
        {
            // A write starts only when the progress page is entered through Next, so showing it
            // any other way does not start another write.
            if (_progressPageVM == newPageViewAndModelPair.Model && BaseApp.NextPressed)
            {
                SaveFieldStates();
                
                BaseApp.m_License.CheckLicense(TCheckType.Regular);
                // Returning here also skips base.OnShowPage for the progress page.
                if (!CheckFeatureState())
                {
                    return;
                }

                var mediaManager = EngineHelper.DaemonEngine.GetMediaManager();
                // Outside USB mode nothing is written here and only the base page handling runs.
                if (_protectedDataDeviceSelectionVM.IsUsbMode)
                {
                    mediaManager.CreateSaveImageParameters(out ISaveImageParameters saveImageParameters);
                    _progressPageVM.LogTextItems.Clear();
                    _progressPageVM.ProgressFileText = null;


                    saveImageParameters.SetTree(WriteDataProjectVM.ProjectTree, WriteDataProjectVM.CurrentFileSystem.Value);
                    saveImageParameters.SetDiskType(DiskType.dtBDROM);
                    saveImageParameters.SetPassword(1, _protectedDataDeviceSelectionVM.Password);

                    // The image is written to the root of the selected drive, e.g. letter E gives
                    // "E:\".
                    string initialPath = _protectedDataDeviceSelectionVM.CurrentPhysicalDevice.Value.Letter + ":\\";
                    string fileName = WriteDataProjectVM.ProjectTree.Label;
                    // Slashes become dots first, then the remaining invalid filename characters
                    // are removed: label "A/B:C?" becomes "A.B:C?", then "A.BC", giving
                    // "E:\A.BC.mds" before the path is corrected.
                    fileName = fileName.Replace("\\", ".");
                    fileName = fileName.Replace("/", ".");
                    var invalidChars = "/\\:*?\"<>|";
                    for (var i = 0; i < invalidChars.Length; i++)
                    {
                        fileName = fileName.Replace(invalidChars.ElementAt(i).ToString(), "");
                    }

                    var outputFileName = initialPath + fileName + ".mds";
                    outputFileName = EngineHelper.CorrectPathAndGetUniqueFileName(outputFileName);
                    saveImageParameters.SetOutputFileName(outputFileName);
                    saveImageParameters.SetAsynchronous(1);
                    // The progress page receives the engine's log output while the image is saved.
                    saveImageParameters.SetLogHandler(_progressPageVM);

                    Task<bool> formatTask = null;
                    _progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(8759), DateTime.Now.ToLongTimeString()));
                    // Read only in the switch inside the format callback, after FormatDrive has
                    // overwritten it.
                    var formatResult = WriteFlashResult.wfrDeviceLocked;

                    // Without formatting, formatTask stays null and the writer thread goes
                    // straight to saving.
                    if (_protectedDataDeviceSelectionVM.IsFormatting)
                    {
                        formatTask = Task<bool>.Factory.StartNew(() =>
                            {
                                var formatSuccess = true;
                                Tracer.TraceWrite("Format Thread Started");
                                // The format call, its log entries and the indeterminate flag are
                                // handled inside this dispatcher callback, which sets the
                                // formatSuccess value the task returns.
                                ThreadHelper.ExecuteInMainDispatcher(() =>
                                {
                                    _progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(8760),
                                        DateTime.Now.ToLongTimeString()));
                                    _progressPageVM.IsIndeterminate = true;
                                    formatResult = BaseApp.AdminOperationsDecider.FormatDrive(
                                        _protectedDataDeviceSelectionVM.CurrentPhysicalDevice.Value.RootDirectory.ToString(),
                                        _protectedDataDeviceSelectionVM.FileSystem.ToString().ToUpper(),
                                        WriteDataProjectVM.ProjectTree.Label, 1, 0);
                                    // Each failure result logs its own message and makes the task
                                    // return false; a value not listed throws from inside the
                                    // callback.
                                    switch (formatResult)
                                    {
                                        case WriteFlashResult.wfrSuccessful:
                                            _progressPageVM.LogTextItems.Add(new LogTextItem(
                                                DTLocalization.GetString(8761),
                                                DateTime.Now.ToLongTimeString()));
                                            break;
                                        case WriteFlashResult.wfrDeviceLocked:
                                            _progressPageVM.LogTextItems.Add(new LogTextItem(
                                                DTLocalization.GetString(8763),
                                                DateTime.Now.ToLongTimeString()));
                                            formatSuccess = false;
                                            break;
                                        case WriteFlashResult.wfrError:
                                            _progressPageVM.LogTextItems.Add(new LogTextItem(
                                                DTLocalization.GetString(8775),
                                                DateTime.Now.ToLongTimeString()));
                                            formatSuccess = false;
                                            break;
                                        case WriteFlashResult.wfrFileSystemNotSupported:
                                            _progressPageVM.LogTextItems.Add(new LogTextItem(
                                                DTLocalization.GetString(8776),
                                                DateTime.Now.ToLongTimeString()));
                                            formatSuccess = false;
                                            break;
                                        case WriteFlashResult.wfrMediaNotFound:
                                            _progressPageVM.LogTextItems.Add(new LogTextItem(
                                                DTLocalization.GetString(8777),
                                                DateTime.Now.ToLongTimeString()));
                                            formatSuccess = false;
                                            break;
                                        default:
                                            throw new ArgumentOutOfRangeException();
                                    }

                                    _progressPageVM.IsIndeterminate = false;
                                }, true);
                                return formatSuccess;
                            }
                        );
                    }

                    // A separate thread does the waiting, so OnShowPage returns while formatting
                    // is still running.
                    new Thread(() =>
                    {
                        if (formatTask != null)
                        {
                            Task.WaitAll(formatTask);
                        }
                        // A failed format ends the progress page with 1 and no image is written.
                        if (_protectedDataDeviceSelectionVM.IsFormatting && formatTask != null && !formatTask.Result)
                        {
                            _progressPageVM.OnFinish(1);
                            return;
                        }

                        // Reached only when no format was requested or it succeeded; IsFormatting
                        // is cleared before saving begins.
                        ThreadHelper.ExecuteInMainDispatcher(() =>
                        {
                            _protectedDataDeviceSelectionVM.IsFormatting = false;
                        }, true);
                        Tracer.TraceWrite("WriteImage Thread Started");
                        ThreadHelper.ExecuteInMainDispatcher(() =>
                        {
                            mediaManager.SaveToImage(saveImageParameters);
                        }, true);
                    }).Start();
                }
            }
            // Runs for every page, including the progress page outside USB mode, but not after a
            // failed feature check.
            base.OnShowPage(newPageViewAndModelPair);
        }

        public override string FeatureGUID => "usb";
    }
}
