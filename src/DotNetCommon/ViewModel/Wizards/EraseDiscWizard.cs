/*
 * Builds a two-page erase wizard with a settings page followed by a progress page. Moving onto the
 * progress page after a Next press starts an erase in asynchronous mode. That erase uses the
 * device, erase type and speed chosen on the settings page, with the progress model as log
 * handler, and then fills that model's disc and detail texts.
 */
using System.Collections.Generic;
using System.Text;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DotNetCommon.ViewModel.Wizards
{
    public class EraseDiscWizard :DTWizardBase
    {
        private  Pages.EraseDiscVM _eraseDiscVM;
        private Pages.ProgressPageVM _progressPageVM;

        public EraseDiscWizard(DTWizardHostBase wizardModel) : base(wizardModel, ProjectType.EraseDisc)
        {
        }

        #region Create
        protected override void CreatePages()
        {
            base.CreatePages();
            _eraseDiscVM = new Pages.EraseDiscVM(this);
            pages.Add( new Base.WizardPageViewAndModel(WizardViewFactory.CreateEraseDiscPage(), _eraseDiscVM));

            // OnShowPage recognises the progress page by comparing its model with _progressPageVM.
            _progressPageVM = new Pages.ProgressPageVM(this);
            pages.Add(new Base.WizardPageViewAndModel(WizardViewFactory.CreateProgressPage(), _progressPageVM));
           
        }

        public override void OnShowPage(Base.WizardPageViewAndModel newPageViewAndModelPair, Base.WizardPageViewAndModel oldPageViewAndModelPair = null)
        {
            // The erase starts only when the progress page is shown after a Next press; showing it
            // any other way just goes to the base. SaveFieldStates runs before the settings are
            // read.
            if (_progressPageVM == newPageViewAndModelPair.Model 
                && BaseApp.NextPressed)
            {
                SaveFieldStates();
                EngineLib.IMediaManager mediaManager = Utils.EngineHelper.DaemonEngine.GetMediaManager();
                EngineLib.IEraseParameters eraseParameters;
                mediaManager.CreateEraseParameters(out eraseParameters);
                eraseParameters.SetDevice( _eraseDiscVM.CurrentPhysicalDevice.Value);
                eraseParameters.SetEraseType(_eraseDiscVM.CurrentEraseType);
                eraseParameters.SetEraseSpeed(_eraseDiscVM.CurrentSpeed.Value);
                eraseParameters.SetAsynchronous(1);
                eraseParameters.SetLogHandler(_progressPageVM);

                mediaManager.Erase(eraseParameters);
                // The media and detail texts are copied after Erase is called, and base.OnShowPage
                // still runs last in every case.
                _progressPageVM.DiscTypeStr = _eraseDiscVM.MediaTypeStr;
                _progressPageVM.DiscSizeStr = _eraseDiscVM.MediaSizeStr;
                SetProgressDetailsDictionary();
            }

            base.OnShowPage(newPageViewAndModelPair, oldPageViewAndModelPair);
        }

        private void SetProgressDetailsDictionary()
        {
            Dictionary<string, string> details = new Dictionary<string, string>();
            // Two entries keyed by localized labels 5184 and 5326, holding the device and speed
            // display names; Add throws ArgumentException if both labels are the same text.
            details.Add(JalraLia.NET.Common.Localization.DTLocalization.GetString(5184), _eraseDiscVM.CurrentPhysicalDevice.DisplayName);
            details.Add(JalraLia.NET.Common.Localization.DTLocalization.GetString(5326), _eraseDiscVM.CurrentSpeed.DisplayName);
            _progressPageVM.OperationDescriptionDictionary = details;
        }
        #endregion

        public override string FeatureGUID => "disc-burn";
    }
}
