/*
 * Maps each ProjectType value to a new wizard and registers it in the host's wizard dictionary.
 * CreateWizards starts a new dictionary and offers every ProjectType value to CreateWizard.
 * CreateWizard asks NewWizard for an instance and stores it only when one comes back. Values
 * without a case in NewWizard's switch get no wizard and are left out of the dictionary.
 */
using System;
using System.Collections.Generic;
using DotNetCommon.ViewModel.Wizards.Base;
using ElriNex;

namespace DotNetCommon.ViewModel.Wizards
{
    /// <summary>
    /// The program's wizard host: it builds the wizard of each task. Every wizard it builds is
    /// registered, so closing the program asks it and closing it destroys it.
    /// </summary>
    public class WizardHost : DTWizardHostBase
    {
        protected override bool CreateWizard(ProjectType projectType, out DTWizardBase wizard)
        {
            wizard = NewWizard(projectType);
            if (wizard == null)
                return false;
            // The indexer replaces any wizard already stored for this type instead of throwing as
            // Add would, so building a type a second time leaves the newer instance registered.
            _wizards[projectType] = wizard;
            return true;
        }

        private DTWizardBase NewWizard(ProjectType projectType)
        {
            switch (projectType)
            {
                // Each edit type shares its create type's class; the flag is true only for the
                // edit value, e.g. EditDataImage gives CreateDataImageWizard(this, true).
                case ProjectType.CreateDataImage:
                case ProjectType.EditDataImage:
                    return new CreateDataImageWizard(this, projectType == ProjectType.EditDataImage);
                case ProjectType.CreateAudioImage:
                case ProjectType.EditAudioImage:
                    return new CreateAudioImageWizard(this, projectType == ProjectType.EditAudioImage);
                case ProjectType.EditImage:
                    return new EditImageWizard(this);
                case ProjectType.CreateVHD:
                    return new CreateVHDWizard(this);
                case ProjectType.CreateRAMDisc:
                    return new CreateRAMDiscWizard(this);
                case ProjectType.CreateTrueCryptImage:
                    // One class serves both encrypted formats; the ECryptFormat argument alone
                    // tells them apart.
                    return new CreateTrueCryptImageWizard(this, ECryptFormat.ecfTrueCrypt);
                case ProjectType.CreateVeraCryptImage:
                    return new CreateTrueCryptImageWizard(this, ECryptFormat.ecfVeraCrypt);
                case ProjectType.WriteProtectedData:
                    return new ProtectedDataWizard(this);
                case ProjectType.EraseDisc:
                    return new EraseDiscWizard(this);
                case ProjectType.GrabImage:
                    return new MakeDiscImageWizard(this);
                case ProjectType.GrabFormatUSB:
                    return new GrabFormatUSBWizard(this);
                case ProjectType.WriteImageUSB:
                    return new WriteBootImageToUSBWizard(this);
                case ProjectType.WritableROM:
                    return new WritebleROMWizard(this);
                case ProjectType.BurnImage:
                    return new BurnImageWizard(this);
                case ProjectType.BurnData:
                    return new BurnDataWizard(this);
                case ProjectType.BurnAudio:
                    return new BurnAudioWizard(this);
                case ProjectType.ConvertImage:
                    return new ConvertImageWizard(this);
                default:
                    // A null here makes CreateWizard return false without touching the dictionary.
                    return null;
            }
        }

        /// <summary>
        /// Builds the wizard of every task the first time the host's wizards are asked for.
        /// </summary>
        protected override void CreateWizards()
        {
            // A fresh dictionary drops any wizards registered before this call.
            _wizards = new Dictionary<ProjectType, DTWizardBase>();
            // Each enum value is tried once; a false return for a value without a wizard is
            // ignored.
            foreach (ProjectType projectType in Enum.GetValues(typeof(ProjectType)))
                CreateWizard(projectType, out _);
        }
    }
}
