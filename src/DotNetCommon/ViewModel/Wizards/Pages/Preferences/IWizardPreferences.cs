/*
 * Declares a contract that returns a list of UIPreference entries, plus an OSImageType enum
 * implicitly valued 0 to 2.
 */
using DotNetCommon.ViewModel.Wizards.Base;

namespace DotNetCommon.ViewModel.Wizards.Pages.Preferences
{
	public interface IWizardPreferences
	{
		System.Collections.Generic.List<UIPreference> GetUIPreferences();
	}

	public enum OSImageType
	{
	    WindowsOSImage,
	    LinuxOSImage,
	    DDMode
	}
}
