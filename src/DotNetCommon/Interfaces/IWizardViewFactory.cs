/*
 * Builds wizard pages. Each of its 24 parameterless methods returns a UserControl for one page, so
 * callers get views without knowing their concrete types.
 */
using System.Windows;
using System.Windows.Controls;

using EngineLib;


namespace DotNetCommon.Interfaces {
	/// <summary>
	/// Adding a page means adding a method here, which every implementing factory must then
	/// provide.
	/// </summary>
	public interface IWizardViewFactory {
		UserControl CreateAudioProjectPage();
		UserControl CreateDataProjectPage();
		UserControl CreateProtectedPropertiesPage();
		UserControl CreateBootablePropertiesPage();
		UserControl CrateEditImageAdvancedOptionsPage();
		UserControl CreateEraseDiscPage();
		UserControl CreateBurnImagePage();
		UserControl CreateConverterPage();
		UserControl CreateCopyDiscPage();
		UserControl CreateRAMDiscPage();
		UserControl CreateTCPage();
		UserControl CreateGrabFormatPage();
		UserControl CreateVHDPage();
		UserControl CreateGrabDiscPage();
		UserControl CreateGrabDiscAdvancedParamsPage();
		UserControl CreateProtectUSBPage();
		UserControl CreateBootableUSBPage();
		UserControl CreateScanPCPage();		
		UserControl CreateWritableROMPage();
        UserControl CreateProgressPage();
        UserControl CreateAddNetworkDrivePage();
		UserControl CreateAdvancedMountVhdPage();
	    UserControl CreateAdvancedMountEmuTypePage();
		UserControl CreateEditImageSelectModePage();
			
	}
}
