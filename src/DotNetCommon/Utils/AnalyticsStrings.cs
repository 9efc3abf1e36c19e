/*
 * Holds the fixed strings for analytics events: categories, actions and labels, grouped by region.
 * Every member is a const, so the compiler copies each value into the code that uses it. A changed
 * value therefore takes effect in another assembly only after that assembly is rebuilt. The values
 * are literal text with mixed casing, so any edit changes what gets reported.
 */
namespace DotNetCommon.Utils {
	public static class AnalyticsStrings {
		public const string ANALYTICS_ID_GOOGLE_ANALYTICS_ACCOUNT = "UA-00000000-0";

		#region Categories

		public const string ANALYTICS_ACT_GROUPS_ACTIVATIONS = "GroupsActivations";

		/// <summary>
		/// Categories for general application, interface and settings-change events.
		/// </summary>
		public const string ANALYTICS_CATEGORY_APP = "Application";
		public const string ANALYTICS_CATEGORY_GUI = "GUI";
		public const string ANALYTICS_CATEGORY_OPTION_CHANGES = "OptionChanges";

		public const string ANALYTICS_CATEGORY_OFFERS = "partnerOffers";

		/// <summary>
		/// Setup lifecycle categories, all lowercase, unlike the capitalized ones above.
		/// </summary>
		public const string ANALYTICS_CATEGORY_INSTALL = "install";
		public const string ANALYTICS_CATEGORY_DOWNLOADER = "downloader";
		public const string ANALYTICS_CATEGORY_MICRO_DOWNLOADER = "downloaderMicro";
		public const string ANALYTICS_CATEGORY_REINSTALL = "reinstall";
		public const string ANALYTICS_CATEGORY_UPDATE = "update";
		public const string ANALYTICS_CATEGORY_UNINSTALL = "uninstall";

		#endregion

		#region Applciation
		/// <summary>
		/// Uses the CAT prefix, while the rest of this region uses ACT.
		/// </summary>
		public const string ANALYTICS_CAT_CATCH = "Catch";
		/// <summary>
		/// Application actions for wizards, mount way, type and source, image type, theme,
		/// AllowStat and CatchDevices.
		/// </summary>
		public const string ANALYTICS_ACT_WIZARDS = "Wizards";
		public const string ANALYTICS_ACT_WAY = "MountWay";
		public const string ANALYTICS_ACT_TYPE = "MountType";
		public const string ANALYTICS_ACT_SOURCE = "MountSource";
		public const string ANALYTICS_ACT_IMAGE_TYPE = "ImageType";
		public const string ANALYTICS_ACT_THEME = "Theme";
		public const string ANALYTICS_ACT_ALLOW_STAT = "AllowStat";
		public const string ANALYTICS_ACT_CATCH_DEVICES = "CatchDevices";
		#endregion

		#region FileTransfer
		/// <summary>
		/// File transfer actions, including a device count.
		/// </summary>
		public const string ANALYTICS_ACT_SEND = "Send";
		public const string ANALYTICS_ACT_BROWSE = "Browse";
		public const string ANALYTICS_ACT_SEND_FILE = "SendFile";
		public const string ANALYTICS_ACT_SEND_FOLDER = "SendFolder";
		public const string ANALYTICS_ACT_DEVICE_COUNT = "DeviceCount";
		#endregion

		#region DownloaderActions

		/// <summary>
		/// Downloader actions about offers and about inner download or run failures; the tabs only
		/// align the values.
		/// </summary>
		public const string ANALYTICS_ACT_OFFER_SHOWN			= "offerShown";
		public const string ANALYTICS_ACT_OFFER_STARTED			= "offerInstallStarted";
		public const string ANALYTICS_ACT_OFFER_POST_CHECK_FAIL	= "offerPostCheckFailed";
		public const string ANALYTICS_ACT_NO_OFFERS_TO_SHOW		= "noOffersToShow";
		public const string ANALYTICS_ACT_OFFER_IS_NOT_READY	= "offerIsNotReady";
		public const string ANALYTICS_ACT_OFFER_CHAIN_LONG		= "offersChainTooLong";
		public const string ANALYTICS_ACT_INNER_DOWNLOAD_FAILED	= "innerDownloadFailed";
		public const string ANALYTICS_ACT_INNER_RUN_FAILED		= "innerRunFailed";

		#endregion

		#region ComponentActions

		/// <summary>
		/// Component actions. Most values are capitalized, but the enable, disable, reboot and
		/// system type ones start in lowercase.
		/// </summary>
		public const string ANALYTICS_ACTION_MANUAL_CONFIGURATION = "ManualConfiguration";
		public const string ANALYTICS_ACTION_EULA = "EULA";
		public const string ANALYTICS_ACTION_STARTED = "Started";
		public const string ANALYTICS_ACTION_FINISHED = "Finished";
		public const string ANALYTICS_ACTION_CANCELED = "Canceled";
		public const string ANALYTICS_ACTION_CONFIGURED = "Configured";
		public const string ANALYTICS_ACTION_DISABLE_COMPONENT = "disableComponent";
		public const string ANALYTICS_ACTION_ENABLE_COMPONENT = "enableComponent";
		public const string ANALYTICS_ACTION_REBOOT_REQUIRED = "rebootRequired";
		public const string ANALYTICS_ACTION_SYSTEM_TYPE = "systemType";
		public const string ANALYTICS_ACTION_QUICK_ACCESS = "QuickAccess";
		public const string ANALYTICS_ACTION_DEVICE_PANEL = "DevicePanel";


		#endregion

		#region LicenseActivationActions

		/// <summary>
		/// Two license activation actions with neither the ACTION nor the ACT prefix.
		/// </summary>
		public const string ANALYTICS_UNLOCK = "Unlock";
		public const string ANALYTICS_TRY = "Try";

		#endregion

		#region Labels

		/// <summary>
		/// Label values, all lowercase except ScrollShown.
		/// </summary>
		public const string ANALYTICS_LABEL_STAT = "statistic";
		public const string ANALYTICS_LABEL_SHORTCUT = "shortcut";

		/// <summary>
		/// File association labels for archives, images and vhd.
		/// </summary>
		public const string ANALYTICS_LABEL_ASSOC_ARCHIVES = "archives";
		public const string ANALYTICS_LABEL_ASSOC_IMAGES = "images";
		public const string ANALYTICS_LABEL_ASSOC_HDD = "vhd";
		public const string ANALYTICS_LABEL_SCROLL_SHOWN = "ScrollShown";

		// OS bitness
		public const string ANALYTICS_LABEL_X64 = "x64";
		public const string ANALYTICS_LABEL_X86 = "x86";

		#endregion

		#region Backup

		/// <summary>
		/// Backup event names, the only constants here without the ANALYTICS_ prefix.
		/// </summary>
		public const string CATCH_BACKUP = "CatchBackup";
		public const string CREATION_STARTED = "CreationStarted";
		public const string SOURCE = "Source";
		public const string CREATION_FINISHED = "CreationFinished";

		#endregion
	}
}
