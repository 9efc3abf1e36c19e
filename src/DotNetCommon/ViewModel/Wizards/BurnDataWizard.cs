using System;
using System.Collections.Generic;
using System.Globalization;
using JalraLia.NET.Common.Localization;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using EngineLib;

namespace DotNetCommon.ViewModel.Wizards
{
    /// <summary>
    /// Two-page wizard that burns a data project to a disc: the project page in burn mode, with
    /// the recorder, file system, boot and password settings, then the progress page.
    /// </summary>
    public class BurnDataWizard : DTWizardBase
    {
        public WriteDataProjectVM WriteDataProjectVM;
        private ProgressPageVM _progressPageVM;

        public BurnDataWizard(DTWizardHostBase wizardModel) : base(wizardModel, ProjectType.BurnData)
        {
        }

        protected override void CreatePages()
        {
            base.CreatePages();

            // Burn mode: the project goes to a recorder, so no image output options are linked.
            WriteDataProjectVM = new WriteDataProjectVM(this, true, false);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateDataProjectPage(), WriteDataProjectVM));

            _progressPageVM = new ProgressPageVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateProgressPage(), _progressPageVM));
        }

        public override void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
        {
            // The burn starts only when the progress page is reached with Next.
            if (_progressPageVM == newPageViewAndModelPair.Model && BaseApp.NextPressed)
            {
                SaveFieldStates();
                IMediaManager mediaManager = EngineHelper.DaemonEngine.GetMediaManager();
                IBurnParameters burnParameters;
                mediaManager.CreateBurnParameters(out burnParameters);
                burnParameters.SetDevice(WriteDataProjectVM.CurrentPhysicalDevice.Value);
                burnParameters.SetWriteSpeed(WriteDataProjectVM.CurrentSpeed.Value);
                burnParameters.SetVerify(Convert.ToInt32(WriteDataProjectVM.Verify));
                burnParameters.SetFinalize(Convert.ToInt32(WriteDataProjectVM.Finalize));
                burnParameters.SetDeleteSource(Convert.ToInt32(WriteDataProjectVM.DeleteFiles));
                burnParameters.SetEraseBeforeBurning(Convert.ToInt32(WriteDataProjectVM.NeedErase));
                // Asynchronous burn; progress and the result reach the progress page through the
                // log handler.
                burnParameters.SetAsynchronous(1);
                burnParameters.SetLogHandler(_progressPageVM);

                // Boot settings go on the project tree itself, before the tree is burned.
                if (WriteDataProjectVM.IsBootable)
                {
                    // LoadSegment is hex text, e.g. "7C0".
                    ushort loadSegment = ushort.Parse(WriteDataProjectVM.LoadSegment, NumberStyles.HexNumber);
                    ushort sectorsCount = (ushort)WriteDataProjectVM.SectorsCount;
                    WriteDataProjectVM.ProjectTree.SetBootParameters(WriteDataProjectVM.CurrentEmulationType.Value, loadSegment, sectorsCount);
                }

                _progressPageVM.DiscTypeStr = WriteDataProjectVM.MediaTypeStr;
                _progressPageVM.DiscSizeStr = WriteDataProjectVM.MediaSizeStr;
                SetProgressDetailsDictionary();

                // A password is used only when it is both checked and enabled; the page disables
                // it for bootable projects and for discs that already hold data.
                if (WriteDataProjectVM.IsSetPasswordChecked && WriteDataProjectVM.IsSetPasswordEnabled)
                {
                    mediaManager.BurnProtectedTree(burnParameters, WriteDataProjectVM.ProjectTree, WriteDataProjectVM.CurrentFileSystem.Value, WriteDataProjectVM.Password);
                }
                else
                {
                    mediaManager.BurnTree(burnParameters, WriteDataProjectVM.ProjectTree, WriteDataProjectVM.CurrentFileSystem.Value);
                }
            }

            base.OnShowPage(newPageViewAndModelPair);
        }

        /// <summary>
        /// Recorder, speed, file system and project size rows shown on the progress page.
        /// </summary>
        private void SetProgressDetailsDictionary()
        {
            Dictionary<string, string> details = new Dictionary<string, string>();
            details.Add(DTLocalization.GetString(5184), WriteDataProjectVM.CurrentPhysicalDevice.DisplayName);
            details.Add(DTLocalization.GetString(5326), WriteDataProjectVM.CurrentSpeed.DisplayName);
            details.Add(DTLocalization.GetString(4404), WriteDataProjectVM.CurrentFileSystem.DisplayName);
            details.Add(DTLocalization.GetString(5353), WriteDataProjectVM.PlannedSpaceStr);
            _progressPageVM.OperationDescriptionDictionary = details;
        }

        public override string FeatureGUID => "disc-burn";
    }
}
