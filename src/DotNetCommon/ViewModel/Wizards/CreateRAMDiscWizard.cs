/*
 * Creates a RAM disk of a chosen size and file system, which can be kept in sync with a VHD file.
 * CreatePages adds the settings page and a progress page. Entering the progress page through Next
 * turns the settings into a size in megabytes, a file system and a serialized parameter map. The
 * RAM disk is then mounted from a background thread, after first creating the VHD if it is syncing
 * to a file that does not exist yet. Engine and service calls are marshalled onto the main
 * dispatcher while the waiting happens off it. TryCreateRamSilent drives the same path without
 * user input when the settings allow, and otherwise opens the wizard on the settings page.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;
using DotNetCommon.App;
using DotNetCommon.Enums;
using DotNetCommon.Utils;
using DotNetCommon.Utils.FakeInterfaceRealizations;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using ElriNex;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DotNetCommon.ViewModel.Wizards
{
    public class CreateRAMDiscWizard : DTWizardBase
    {
        private CreateRAMDiscVM ramPage;
        private ProgressPageVM _progressPageVM;

        public CreateRAMDiscWizard(DTWizardHostBase wizardModel) : base(wizardModel, ProjectType.CreateRAMDisc)
        {            
        }

        protected override void CreatePages()
        {
            base.CreatePages();
            ramPage = new CreateRAMDiscVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateRAMDiscPage(), ramPage));
            _progressPageVM = new ProgressPageVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateProgressPage(), _progressPageVM));            
        }

        public override void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
        {
            if (_progressPageVM == newPageViewAndModelPair.Model && BaseApp.NextPressed)
            {
                SaveFieldStates();
                // When syncing to an existing VHD, the file system becomes the cast of
                // default(HDDFS), so no label is sent below. Otherwise the page's selected file
                // system is used.
                EHDDFSType fsType = (EHDDFSType)((ramPage.IsSyncVHD && ramPage.SyncVHDExists) ? default(HDDFS) : ramPage.FileSystem);
                // GB sizes are converted to MB before the cast to int, so 1.5 GB gives 1536 and
                // any fraction of a MB is dropped.
                int sizeMB = ramPage.SizeMeasurement == SizeMeasurement.GB ? (int)(ramPage.Size * 1024) : (int)ramPage.Size;
                SerializableMap mountingParameters = new SerializableMap();

                // A label is sent only when fsType differs from default(EHDDFSType), and a null
                // label becomes an empty string.
                if (fsType != default(EHDDFSType))
                    mountingParameters.AddPair("Label", ramPage.DriveLabel ?? "");

                // add vhd sync parameters
                if (ramPage.IsSyncVHD)
                {
                    // LoadVHD is "1" when the VHD already exists and "0" when it is created below,
                    // and real-time sync is always requested.
                    mountingParameters.AddPair("SyncVHD", ramPage.ImagePath);
                    mountingParameters.AddPair("LoadVHD", Convert.ToInt32(ramPage.SyncVHDExists).ToString());
                    mountingParameters.AddPair("SyncRealTime", "1");
                }

                string sAdvancedParams;
                // The map is serialized into one string, which is passed to MountRAM as its
                // advanced parameters.
                mountingParameters.SaveMap(out sAdvancedParams);

                Task createVHDTask = null;

                // The VHD has to exist before mounting, so this task runs first and the mount
                // thread waits for it.
                if (ramPage.IsSyncVHD && !ramPage.SyncVHDExists)
                {
                    createVHDTask = Task.Factory.StartNew(() =>
                    {
                        ThreadHelper.ExecuteInMainDispatcher(() =>
                        {
                            Tracer.TraceWrite("Showing wait dialog", false);
                            WaitDialog.ShowDialogStatic(DTLocalization.GetString(8600) + "...");
                        });

                        NonGuiIMediaProcessLogHandler logHandler = new NonGuiIMediaProcessLogHandler();
                        // The event is set either by the log handler's finish callback or by the
                        // COM failure path, so WaitOne returns in both cases and the wait dialog
                        // gets closed.
                        ManualResetEvent createFinishedEvent = new ManualResetEvent(false);
                        logHandler.OnActionFinished += (result) => { createFinishedEvent.Set(); };

                        try
                        {
                            ThreadHelper.ExecuteInMainDispatcher(() =>
                            {
                                // The size is in bytes, and the long cast keeps the product from
                                // overflowing int; for example, 4096 MB is 4,294,967,296 bytes.
                                EngineHelper.DaemonEngine.GetMediaManager().CreateVHD(ramPage.ImagePath, (long)sizeMB * 1024 * 1024, 0, 0, 0, logHandler, 1);
                            });
                        }
                        catch (COMException)
                        {
                            BaseDSServiceApp.OnServiceStopped();
                            createFinishedEvent.Set();
                        }

                        createFinishedEvent.WaitOne();
                        ThreadHelper.ExecuteInMainDispatcher(() =>
                        {
                            WaitDialog.TryCloseWaitDialog();
                        });
                    });

                }

                // Runs on its own thread so waiting for the VHD task does not block the
                // dispatcher, while MountRAM itself runs on the main dispatcher with the progress
                // page as its log handler.
                new System.Threading.Thread(() =>
                {
                    if (createVHDTask != null)
                        Task.WaitAll(createVHDTask);

                    try
                    {
                        ThreadHelper.ExecuteInMainDispatcher(() =>
                        {
                            BaseDSServiceApp.dsBusService.DeviceManager.MountRAM(sizeMB, fsType, sAdvancedParams, _progressPageVM);
                        });
                    }
                    catch (COMException)
                    {
                        // On a COM failure the service is reported as stopped, and the wizard goes
                        // back to the settings page and refreshes the progress page.
                        ThreadHelper.ExecuteInMainDispatcher(() =>
                        {
                            BaseDSServiceApp.OnServiceStopped();
                        });

                        ThreadHelper.ExecuteInMainDispatcher(() =>
                        {
                            CurrentPage = pages.FindFirstByModel(ramPage);
                            _progressPageVM.RefreshPage();                            
                        });
                    }

                }).Start();
            }

            // The base handler runs on every page change, after any mount has been started in the
            // background.
            base.OnShowPage(newPageViewAndModelPair);
        }

        /// <summary>
        /// Tries to create RAM Disc without wizard
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns>0 - Success. 1 - Wizard launched. 2 - Failed</returns>
        public int TryCreateRamSilent(string imagePath)
        {
            // Builds the pages on first use so that ramPage exists even when this is called before
            // the wizard was shown.
            if (ramPage == null)
                CreatePages();

            int retVal = 0;

            // Falls back to the visible wizard when it is locked, when the settings fail
            // validation, or when the requested size exceeds the recommended RAM.
            if (!ramPage.Wizard.IsWizardUnlocked || !ramPage.CanMoveToNextPage(true, true) || ramPage.Size > ramPage.ReccommendedRAM)
            {
                // The sync settings are applied 500 ms later on the dispatcher, after the settings
                // page has been shown, while the method returns 1 right away.
                Thread t = new Thread(() =>
                {
                    Thread.Sleep(500);
                    ThreadHelper.ExecuteInMainDispatcher(() =>
                    {
                        ramPage.IsSyncVHD = true;
                        ramPage.ImagePath = imagePath;
                    });
                });
                t.Start();

                CurrentPage = pages.FindFirstByModel(ramPage);
                OnShowPage(CurrentPage);
                return retVal = 1;
            }

            ramPage.IsSyncVHD = true;
            ramPage.ImagePath = imagePath;

            // NextPressed is held true while the current page is changed, since OnShowPage checks
            // this flag before starting the mount, and it is reset before returning.
            BaseApp.NextPressed = true;
            if (CurrentPage.Model == _progressPageVM)
            {
                // If the progress page is already current, a finished operation lets the wizard
                // move on and select the progress page again. An operation still running is
                // reported with an error and gives the result 2.
                if (_progressPageVM.IsOperationFinished)
                {
                    MoveNextCommand.Execute(null);
                    CurrentPage = pages.FindFirstByModel(_progressPageVM);
                }
                else
                {
                    DTMessageBox.Show(DTLocalization.GetString(8844), DTLocalization.GetString(5015), MessageBoxButton.OK, MessageBoxImage.Error);
                    retVal = 2;
                }
            }
            else
            {
                CurrentPage = pages.FindFirstByModel(_progressPageVM);
            }
            IsCurrentWizardActive = false;
            BaseApp.NextPressed = false;

            return retVal;
        }

        public override string FeatureGUID
        {
            get { return "virtual-hdd"; }
        }
    }
}
