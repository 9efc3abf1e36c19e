/*
 * Maps each page request of the shared wizard view interface to this program's page views. Every
 * member either builds a new control on each call, so no two wizard pages share one instance, or
 * throws NotSupportedException. The view model the page binds to is set outside this factory.
 */
using System;
using System.Windows.Controls;
using DotNetCommon.Interfaces;
using DTClient.View.Pages;

namespace DTClient.View
{
    /// <summary>
    /// Makes the program's page views for the wizards. The pages that no wizard of the program asks
    /// for are not supported.
    /// </summary>
    public class WizardViewFactory : IWizardViewFactory
    {
        public UserControl CreateAudioProjectPage() => new AudioProjectPage();

        public UserControl CreateDataProjectPage() => new DataProjectPage();

        /// <summary>
        /// Throws on every call, so a wizard that reaches this page gets an exception instead of a
        /// view. The same holds for each other member below that throws.
        /// </summary>
        public UserControl CreateProtectedPropertiesPage() => throw new NotSupportedException();

        public UserControl CreateBootablePropertiesPage() => throw new NotSupportedException();

        public UserControl CrateEditImageAdvancedOptionsPage() => new EditImageAdvancedOptionsPage();

        public UserControl CreateEraseDiscPage() => new EraseDiscPage();

        public UserControl CreateBurnImagePage() => new BurnImagePage();

        public UserControl CreateConverterPage() => new ConverterPage();

        public UserControl CreateCopyDiscPage() => throw new NotSupportedException();

        public UserControl CreateRAMDiscPage() => new RAMDiscPage();

        public UserControl CreateTCPage() => new TrueCryptPage();

        public UserControl CreateGrabFormatPage() => new GrabFormatUSBPage();

        public UserControl CreateVHDPage() => new VHDPage();

        public UserControl CreateGrabDiscPage() => new GrabDiscPage();

        public UserControl CreateGrabDiscAdvancedParamsPage() => throw new NotSupportedException();

        public UserControl CreateProtectUSBPage() => new ProtectUSBPage();

        public UserControl CreateBootableUSBPage() => new BootableUSBPage();

        public UserControl CreateScanPCPage() => throw new NotSupportedException();

        public UserControl CreateWritableROMPage() => new WritableROMPage();

        /// <summary>
        /// One new ProgressPage per call, so two wizards that are open in turn never hold the same
        /// control.
        /// </summary>
        public UserControl CreateProgressPage() => new ProgressPage();

        public UserControl CreateAddNetworkDrivePage() => throw new NotSupportedException();

        public UserControl CreateAdvancedMountVhdPage() => throw new NotSupportedException();

        public UserControl CreateAdvancedMountEmuTypePage() => throw new NotSupportedException();

        public UserControl CreateEditImageSelectModePage() => new EditImageSelectModePage();
    }
}
