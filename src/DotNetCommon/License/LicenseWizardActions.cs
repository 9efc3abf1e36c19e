/*
 * Steps and outcomes a license wizard can move between: twenty values, numbered implicitly from
 * Info as 0 to Back as 19.
 */
using System.Windows;
using DotNetCommon.ViewModel.Base;
using System.Security.Cryptography;
using System.Windows.Forms;
using DotNetCommon.ViewModel.FileSystem;


namespace DotNetCommon.License {
	/// <summary>
	/// Inserting a member renumbers every later one.
	/// </summary>
	public enum LicenseWizardActions {
		Info,
		LicensePaidUnchecked,
		LicenseTrialUnchecked,
		LicenseErrorWithOffer,
		LicenseTrialWarning,
		LicenseTrialExpired,
		LicenseSubscriptionExpired,
		LicenseTryExpired,
		WelcomeNotActivatedPage,
		WelcomeNotActivatedNoInet,
		WelcomeTrialPage,
		EnterSerial,
		EnterEMail,
		RegisterSubscriptionEMail,
		Finish,
		UpdateAvailable,
		NewUserOrSubscription,
		ConfirmSubscriptionUser,
		Close,
		Back
	}
}
