using System.Collections.Specialized;
using JalraLia.NET.Common.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;

namespace DotNetCommon.ViewModel.Wizards
{
    /// <summary>
    /// The image editor's start: a single page that chooses between editing an existing image
    /// and creating a new data or audio image, then hands over to the wizard that does it.
    /// </summary>
    public class EditImageWizard : DTWizardBase
    {
        private EditImageSelectModeVM _editImageSelectModeVM;

        public EditImageWizard(DTWizardHostBase wizardModel) : base(wizardModel, ProjectType.EditImage)
        {
        }

        protected override void CreatePages()
        {
            base.CreatePages();

            _editImageSelectModeVM = new EditImageSelectModeVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateEditImageSelectModePage(), _editImageSelectModeVM));
        }

        public override void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
        {
            // Being a single page, it gets this call from the Next button before the move; the
            // move then checks the page and, when it passes, hides this wizard. The hand-over is
            // queued to run after that: opened at once, the next wizard would be the current one
            // when the same click goes on to move next, and its first page would be left at once.
            if (_editImageSelectModeVM == newPageViewAndModelPair.Model && BaseApp.NextPressed)
            {
                ThreadHelper.ExecuteInMainDispatcher(HandOverToEditor, false);
            }

            base.OnShowPage(newPageViewAndModelPair);
        }

        private void HandOverToEditor()
        {
            // Still current means the page refused to move on, e.g. for a missing image path.
            if (wizardHost.CurrentWizard == this)
                return;

            SaveFieldStates();
            if (_editImageSelectModeVM.EditAnExistingImagecIsChecked)
            {
                // The host asks the engine itself; the page's answer decides only when the image
                // has no meta file.
                wizardHost.CreateEditImageWizard(_editImageSelectModeVM.ImagePath,
                    _editImageSelectModeVM.IsCurrentImageSimpleFileSystem ? ProjectType.EditDataImage : ProjectType.EditAudioImage);
            }
            else if (_editImageSelectModeVM.IsCurrentImageSimpleFileSystem)
            {
                wizardHost.CreateCreateImageWizard(new StringCollection());
            }
            else
            {
                wizardHost.CreateAudioImageWizard();
            }
        }

        public override string FeatureGUID => "new-image";
    }
}
