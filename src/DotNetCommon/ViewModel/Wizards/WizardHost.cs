using System.Collections.Generic;
using DotNetCommon.ViewModel.Wizards.Base;
using ElriNex;

namespace DotNetCommon.ViewModel.Wizards
{
    /// <summary>
    /// The program's wizard host: it builds the wizard of each task on demand, when the main window
    /// first asks for it.
    /// </summary>
    public class WizardHost : DTWizardHostBase
    {
        protected override bool CreateWizard(ProjectType projectType, out DTWizardBase wizard)
        {
            switch (projectType)
            {
                case ProjectType.CreateDataImage:
                case ProjectType.EditDataImage:
                    wizard = new CreateDataImageWizard(this, projectType == ProjectType.EditDataImage);
                    return true;
                case ProjectType.CreateAudioImage:
                case ProjectType.EditAudioImage:
                    wizard = new CreateAudioImageWizard(this, projectType == ProjectType.EditAudioImage);
                    return true;
                case ProjectType.EditImage:
                    wizard = new EditImageWizard(this);
                    return true;
                case ProjectType.CreateVHD:
                    wizard = new CreateVHDWizard(this);
                    return true;
                case ProjectType.CreateRAMDisc:
                    wizard = new CreateRAMDiscWizard(this);
                    return true;
                case ProjectType.CreateTrueCryptImage:
                    wizard = new CreateTrueCryptImageWizard(this, ECryptFormat.ecfTrueCrypt);
                    return true;
                case ProjectType.CreateVeraCryptImage:
                    wizard = new CreateTrueCryptImageWizard(this, ECryptFormat.ecfVeraCrypt);
                    return true;
                case ProjectType.WriteProtectedData:
                    wizard = new ProtectedDataWizard(this);
                    return true;
                case ProjectType.EraseDisc:
                    wizard = new EraseDiscWizard(this);
                    return true;
                case ProjectType.GrabImage:
                    wizard = new MakeDiscImageWizard(this);
                    return true;
                case ProjectType.GrabFormatUSB:
                    wizard = new GrabFormatUSBWizard(this);
                    return true;
                case ProjectType.WriteImageUSB:
                    wizard = new WriteBootImageToUSBWizard(this);
                    return true;
                case ProjectType.WritableROM:
                    wizard = new WritebleROMWizard(this);
                    return true;
                case ProjectType.BurnImage:
                    wizard = new BurnImageWizard(this);
                    return true;
                case ProjectType.BurnData:
                    wizard = new BurnDataWizard(this);
                    return true;
                case ProjectType.BurnAudio:
                    wizard = new BurnAudioWizard(this);
                    return true;
                case ProjectType.ConvertImage:
                    wizard = new ConvertImageWizard(this);
                    return true;
                default:
                    wizard = null;
                    return false;
            }
        }

        /// <summary>
        /// Wizards are created on demand by CreateWizard, so the host starts with none.
        /// </summary>
        protected override void CreateWizards()
        {
            _wizards = new Dictionary<ProjectType, DTWizardBase>();
        }
    }
}
