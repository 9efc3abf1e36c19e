using System;
using System.Collections.Generic;
using JalraLia.NET.Common.Localization;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using EngineLib;

namespace DotNetCommon.ViewModel.Wizards
{
    /// <summary>
    /// Two-page wizard that burns an audio track list to a CD: the audio project page in burn
    /// mode, then the progress page.
    /// </summary>
    public class BurnAudioWizard : DTWizardBase
    {
        internal AudioProjectVM _audioProjectVM;
        private ProgressPageVM _progressPageVM;

        public BurnAudioWizard(DTWizardHostBase wizardModel) : base(wizardModel, ProjectType.BurnAudio)
        {
        }

        protected override void CreatePages()
        {
            base.CreatePages();

            // Burn mode: the tracks go to a recorder, so no image output options are linked.
            _audioProjectVM = new AudioProjectVM(this, true, false);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateAudioProjectPage(), _audioProjectVM));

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
                burnParameters.SetDevice(_audioProjectVM.CurrentPhysicalDevice.Value);
                burnParameters.SetWriteSpeed(_audioProjectVM.CurrentSpeed.Value);
                // IsDAO reads false on the writable virtual drive, so that drive gets TAO.
                burnParameters.SetBurnType(_audioProjectVM.IsDAO ? BurnType.btDAO : BurnType.btTAO);
                // CD-Text reads as empty outside DAO; empty fields are left unset.
                if (_audioProjectVM.CDTextTitle != "")
                {
                    burnParameters.SetCDTextTitle(_audioProjectVM.CDTextTitle);
                }

                if (_audioProjectVM.CDTextPerformer != "")
                {
                    burnParameters.SetCDTextPerformer(_audioProjectVM.CDTextPerformer);
                }

                // The page always sets Finalize for an audio burn.
                burnParameters.SetFinalize(Convert.ToInt32(_audioProjectVM.Finalize));
                burnParameters.SetDeleteSource(Convert.ToInt32(_audioProjectVM.DeleteFiles));
                burnParameters.SetEraseBeforeBurning(Convert.ToInt32(_audioProjectVM.NeedErase));
                // Asynchronous burn; progress and the result reach the progress page through the
                // log handler.
                burnParameters.SetAsynchronous(1);
                burnParameters.SetLogHandler(_progressPageVM);

                _progressPageVM.DiscTypeStr = _audioProjectVM.MediaTypeStr;
                _progressPageVM.DiscSizeStr = _audioProjectVM.MediaSizeStr;
                SetProgressDetailsDictionary();

                mediaManager.BurnAudioList(burnParameters, _audioProjectVM.m_AudioList);
            }

            base.OnShowPage(newPageViewAndModelPair);
        }

        /// <summary>
        /// Recorder, speed and project size rows shown on the progress page.
        /// </summary>
        private void SetProgressDetailsDictionary()
        {
            Dictionary<string, string> details = new Dictionary<string, string>();
            details.Add(DTLocalization.GetString(5184), _audioProjectVM.CurrentPhysicalDevice.DisplayName);
            details.Add(DTLocalization.GetString(5326), _audioProjectVM.CurrentSpeed.DisplayName);
            details.Add(DTLocalization.GetString(5353), EngineHelper.GetFileSizeString(_audioProjectVM.PlannedSpace));
            _progressPageVM.OperationDescriptionDictionary = details;
        }

        public override string FeatureGUID => "disc-burn";
    }
}
